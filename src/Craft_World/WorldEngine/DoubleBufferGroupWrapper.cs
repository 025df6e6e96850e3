/*
 * Keeps two vertex and index buffer groups per region, so one can be filled with new geometry
 * while the other is drawn. One state value names the buffer that takes the next write, and the
 * other buffer is the one drawn. Each SetVertexBufferData call flips that state, so the freshly
 * filled buffer becomes the drawn one. AddToSunburn marks that buffer as rendering and returns the
 * other one to RegionBufferManager, and RemoveFromSunburn returns both. The
 * CurrentlyEditableBuffer setter places a new group in a free or non-rendering slot. SimpleDraw
 * draws the opaque pass and, when it draws, allows SimpleDrawWater to draw the region's
 * translucent group that frame. Every transition is logged to History.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Craft_World.Network;
using Craft_World.Cameras;
using NortaLor.Source;
using Microsoft.Xna.Framework;
using Craft_World.Vertex;
using Microsoft.Xna.Framework.Graphics;
using Craft_World.Source.Gameplay;

namespace Craft_World.WorldEngine
{
    public class DoubleBufferGroupWrapper
    {
        public Region ParentRegion;

        /// <summary>
        /// Set by AddToSunburn for the buffer being drawn and cleared when KillBuffer returns that
        /// buffer.
        /// </summary>
        private Boolean PrimaryIsRendering = false;
        private Boolean SecondaryIsRendering = false;

        public bool GetIsPrimaryRendering { get { return PrimaryIsRendering; } }
        public bool GetIsSecondaryRendering { get { return SecondaryIsRendering; } }
        public bool GetIsRendering { get { return (PrimaryIsRendering == true || SecondaryIsRendering == true); } }

        /// <summary>
        /// Counts calls to RemoveFromSunburn, and the next field counts calls to AddToSunburn.
        /// Neither is reset by Reset.
        /// </summary>
        private int _timesRemovedFromSunburn = 0;
        public int TimesRemovedFromSunburn { get { return _timesRemovedFromSunburn; } }

        private int _timesAddedToSunburn = 0;
        public int TimesAddedToSunburn { get { return _timesAddedToSunburn; } }

        /// <summary>
        /// Per-region text log of buffer transitions. It grows with each change and is cleared only
        /// by Reset.
        /// </summary>
        public List<string> History = new List<string>();

        private BufferState intBuffStat;
        /// <summary>
        /// PRIMARY_RENDERING means the primary takes the next write and the secondary is drawn, and
        /// SECONDARY_RENDERING means the reverse. Each assignment is logged using ParentRegion.
        /// </summary>
        private BufferState WhichBufferIsRenderingNext
        {
            get { return intBuffStat; }
            set
            {
                History.Add(ParentRegion.RegionPosition + " - Has changed next buffer to " + value);
                intBuffStat = value;
            }
        }

        private DynamicBufferGroup PrimaryBufferGroup = null;
        private DynamicBufferGroup SecondaryBufferGroup = null;

        private bool HasBeenRendered = false;
        /// <summary>
        /// Public gate read by SimpleDraw. Nothing draws until it is true, and Reset leaves it
        /// unchanged.
        /// </summary>
        public bool HasSceneBeenBuiltOnce = false;

        private bool RenderWaterThisFrame = false;

        public DoubleBufferGroupWrapper(Region in_Parent)
        {
            // ParentRegion must be set before Reset, because Reset's log entries and the state
            // setter read its position.
            ParentRegion = in_Parent;
            Reset();
        }

        public void Reset()
        {
            HasBeenRendered = false;
            WhichBufferIsRenderingNext = BufferState.PRIMARY_RENDERING;
            PrimaryIsRendering = false;
            SecondaryIsRendering = false;

            History.Clear();
            History.Add(ParentRegion.RegionPosition + " - Has been reset");
        }

        public bool GetAreBothSONull
        {
            get
            {
                bool TempPrimary = true;
                bool TempSecondary = true;

                if (TempPrimary == true && TempSecondary == true) { return true; }
                return false;
            }
        }

        /// <summary>
        /// Returns the buffer not named by the state, which is the one last filled by
        /// SetVertexBufferData. It can be null before any data is set.
        /// </summary>
        public DynamicBufferGroup CurrentlyRenderingBuffer
        {
            get
            {
                if (WhichBufferIsRenderingNext == BufferState.PRIMARY_RENDERING) { return SecondaryBufferGroup; }
                else return PrimaryBufferGroup;
            }
        }

        public DynamicBufferGroup CurrentlyEditableBuffer
        {
            get
            {
                if (WhichBufferIsRenderingNext == BufferState.PRIMARY_RENDERING) { return PrimaryBufferGroup; }
                else return SecondaryBufferGroup;
            }
            // While something is rendering, the new group fills the primary slot if it is empty,
            // otherwise the secondary slot. When both slots are taken, it replaces the
            // non-rendering buffer and becomes the buffer written next. When nothing is rendering,
            // both old groups go back to the manager and the new group becomes the primary, which
            // is written next.
            set
            {
                if (GetIsRendering == true)
                {
                    if (PrimaryBufferGroup == null)
                    {
                        History.Add(ParentRegion.RegionPosition + " - Allocated primary buffer");
                        PrimaryBufferGroup = value; 
                        return;             
                    }
                    if (SecondaryBufferGroup == null)
                    {
                        History.Add(ParentRegion.RegionPosition + " - Allocated secondary buffer");
                        SecondaryBufferGroup = value; 
                        return;             
                    }

                    History.Add("PRIMARY and SECONDARY Buffers are both !null.");

                    // Example: the primary is being drawn, so the old secondary is returned and
                    // the new group takes the next write (state SECONDARY_RENDERING) while the
                    // primary keeps drawing.
                    if (PrimaryIsRendering == true)
                    {
                        lock (SecondaryBufferGroup)
                        {
                            KillBuffer(BufferState.SECONDARY_RENDERING);

                            SecondaryBufferGroup = value;
                            WhichBufferIsRenderingNext = BufferState.SECONDARY_RENDERING;
                        }
                        return;
                    }
                    if (SecondaryIsRendering == true)
                    {
                        lock (PrimaryBufferGroup)
                        {
                            KillBuffer(BufferState.PRIMARY_RENDERING);

                            PrimaryBufferGroup = value;
                            WhichBufferIsRenderingNext = BufferState.PRIMARY_RENDERING;
                        }
                        return;
                    }

                }
                else //NOT rendering
                {
                    if (PrimaryBufferGroup != null) { RegionBufferManager.GET.ReturnBufferGroup(PrimaryBufferGroup); }
                    if (SecondaryBufferGroup != null) { RegionBufferManager.GET.ReturnBufferGroup(SecondaryBufferGroup); SecondaryBufferGroup = null; }

                    WhichBufferIsRenderingNext = BufferState.PRIMARY_RENDERING;
                    PrimaryBufferGroup = value;
                    History.Add(ParentRegion.RegionPosition + " - Allocated primary buffer");

                    return;                  
                }
            }
        }

        /// <summary>
        /// Writes into the buffer named by the state, then flips the state. Starting from
        /// PRIMARY_RENDERING, the primary is filled and the state becomes SECONDARY_RENDERING, so
        /// CurrentlyRenderingBuffer now returns the primary. The target slot must already hold a
        /// group.
        /// </summary>
        public void SetVertexBufferData(ushort in_CurrentBlockVertexCounter, ushort in_CurrentBlockIndiceCounter, List<Craft_World.Vertex.VertexPositionColorTexture> in_RawVertices, List<ushort> in_RawIndices)
        {
            if (WhichBufferIsRenderingNext == BufferState.PRIMARY_RENDERING)
            {
                PrimaryBufferGroup.SetData(in_CurrentBlockVertexCounter, in_CurrentBlockIndiceCounter, in_RawVertices, in_RawIndices);

                WhichBufferIsRenderingNext = BufferState.SECONDARY_RENDERING;

                History.Add(ParentRegion.RegionPosition + " - set buffer on primary");

                return;
            }
            if (WhichBufferIsRenderingNext == BufferState.SECONDARY_RENDERING)
            {
                SecondaryBufferGroup.SetData(in_CurrentBlockVertexCounter, in_CurrentBlockIndiceCounter, in_RawVertices, in_RawIndices);

                WhichBufferIsRenderingNext = BufferState.PRIMARY_RENDERING;

                History.Add(ParentRegion.RegionPosition + " - set buffer on secondary");

                return;
            }
        }

        /// <summary>
        /// Returns each buffer that is rendering or still allocated to the manager. This leaves
        /// both slots null and both rendering flags false.
        /// </summary>
        public void RemoveFromSunburn()
        {
            _timesRemovedFromSunburn++;

            if (PrimaryIsRendering == true)
            {
                KillBuffer(BufferState.PRIMARY_RENDERING);
            }
            else if (PrimaryBufferGroup != null)
            {
                KillBuffer(BufferState.PRIMARY_RENDERING);
            }

            if (SecondaryIsRendering == true)
            {
                KillBuffer(BufferState.SECONDARY_RENDERING);
            }
            else if (SecondaryBufferGroup != null)
            {
                KillBuffer(BufferState.SECONDARY_RENDERING);  
            }
        }

        public void AddToSunburn()
        {
            // SECONDARY_RENDERING here means the primary was filled last. So the primary is marked
            // as drawn and the older secondary, if present, is returned to the manager.
            if (WhichBufferIsRenderingNext == BufferState.SECONDARY_RENDERING)
            {
                PrimaryIsRendering = true;
                if (SecondaryBufferGroup != null) { KillBuffer(BufferState.SECONDARY_RENDERING); }
                History.Add(ParentRegion.RegionPosition + " - Set primary to render");
            }
            else
            {
                SecondaryIsRendering = true;
                if (PrimaryBufferGroup != null) { KillBuffer(BufferState.PRIMARY_RENDERING); }
                History.Add(ParentRegion.RegionPosition + " - set secondary to render");
            }

            _timesAddedToSunburn++;
            HasBeenRendered = true;

        }

        /// <summary>
        /// Returns the chosen group to RegionBufferManager, nulls its slot and clears its rendering
        /// flag. The other buffer is left as it is.
        /// </summary>
        private void KillBuffer(BufferState in_BufferToKill)
        {
            if (in_BufferToKill == BufferState.PRIMARY_RENDERING)
            {
                RegionBufferManager.GET.ReturnBufferGroup(PrimaryBufferGroup);

                PrimaryBufferGroup = null;
                History.Add(ParentRegion.RegionPosition + " - removed primary from sunburn and returned buffer");
                PrimaryIsRendering = false;
            }
            if (in_BufferToKill == BufferState.SECONDARY_RENDERING)
            {
                RegionBufferManager.GET.ReturnBufferGroup(SecondaryBufferGroup);
                SecondaryBufferGroup = null;
                History.Add(ParentRegion.RegionPosition + " - removed secondary from sunburn and returned buffer");
                SecondaryIsRendering = false;
            }
        }

        public void RebuildSceneObject(Effect in_SunburnEffect, Effect in_TransEffect, BoundingSphere in_BoundingSphere, BoundingBox in_BoundingBox, Matrix in_WorldMatrix)
        {
        }

        /// <summary>
        /// Locks the drawn group and reads it again inside the lock before drawing it. The water
        /// flag is cleared here and set again only if the opaque pass draws.
        /// </summary>
        public void SimpleDraw()
        {
            if (CurrentlyRenderingBuffer != null)
            {
                lock (CurrentlyRenderingBuffer)
                {
                    DynamicBufferGroup TempBuffer = CurrentlyRenderingBuffer;

                    RenderWaterThisFrame = false;

                    if (HasSceneBeenBuiltOnce == true && TempBuffer != null)
                    {
                        MainGame.PhoneBlockEffect.Texture = World.GET.BlockTexture;
                        // Alpha test keeps only pixels with alpha above 128. Cut-out texels are
                        // discarded rather than blended.
                        MainGame.PhoneBlockEffect.AlphaFunction = CompareFunction.Greater;
                        MainGame.PhoneBlockEffect.VertexColorEnabled = true;
                        MainGame.PhoneBlockEffect.DiffuseColor = Color.White.ToVector3();
                        MainGame.PhoneBlockEffect.ReferenceAlpha = 128;
                        MainGame.PhoneBlockEffect.FogEnabled = true;
                        // Fog blends toward cornflower blue from 30 to 70 units from the camera.
                        MainGame.PhoneBlockEffect.FogStart = 30;
                        MainGame.PhoneBlockEffect.FogEnd = 70;
                        MainGame.PhoneBlockEffect.FogColor = Color.CornflowerBlue.ToVector3();

                        // Translates by the region's X and Z only. Vertex X and Z are therefore
                        // relative to the region position, while Y is used as stored.
                        Matrix WorldMatrix = Matrix.CreateTranslation(new Vector3(ParentRegion.RegionPosition.X, 0, ParentRegion.RegionPosition.Z));

                        MainGame.PhoneBlockEffect.World = WorldMatrix;
                        MainGame.PhoneBlockEffect.View = PeldezaGame.GameCamera.View;
                        MainGame.PhoneBlockEffect.Projection = PeldezaGame.GameCamera.Projection;
                        MainGame.PhoneBlockEffect.CurrentTechnique.Passes[0].Apply();

                        MainGame.GET.GraphicsDevice.SetVertexBuffer(TempBuffer.BufferVertices);
                        MainGame.GET.GraphicsDevice.Indices = TempBuffer.BufferIndices;
                        // Draws only the used part of the buffer: UsedVertexCount vertices and
                        // UsedPrimitiveCount triangles, starting at index 0.
                        MainGame.GET.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, TempBuffer.UsedVertexCount, 0, TempBuffer.UsedPrimitiveCount);

                        World.GET.RegionsDrawnThisFrame++;
                        World.GET.TrisDrawnThisFrame += TempBuffer.UsedPrimitiveCount;

                        // Lets SimpleDrawWater draw this frame. It must therefore be called after
                        // SimpleDraw.
                        RenderWaterThisFrame = true;
                    }
                }
            }
        }

        /// <summary>
        /// Calling this method will invoke a render call if RenderWaterThisFrame is true.
        /// </summary>
        public void SimpleDrawWater()
        {
            if (RenderWaterThisFrame == false) { return; }
            // The translucent group belongs to the region and is not double-buffered. A missing
            // group, or one with no primitives, draws nothing.
            if (ParentRegion.MyBufferGroupTRANSLUCENT == null) { return; }

            DynamicBufferGroup TempBuffer = ParentRegion.MyBufferGroupTRANSLUCENT;

            if (ParentRegion.MyBufferGroupTRANSLUCENT == null || ParentRegion.MyBufferGroupTRANSLUCENT.UsedPrimitiveCount <= 0) { return; }

            MainGame.PhoneBlockEffectTranslucent.Texture = World.GET.BlockTexture;

            MainGame.PhoneBlockEffectTranslucent.VertexColorEnabled = true;
            MainGame.PhoneBlockEffectTranslucent.DiffuseColor = new Vector3(1, 1, 1);
            MainGame.PhoneBlockEffectTranslucent.Alpha = 1.0f;
            MainGame.PhoneBlockEffectTranslucent.TextureEnabled = true;

            MainGame.PhoneBlockEffectTranslucent.FogEnabled = true;
            MainGame.PhoneBlockEffectTranslucent.FogStart = 30;
            MainGame.PhoneBlockEffectTranslucent.FogEnd = 70;
            MainGame.PhoneBlockEffectTranslucent.FogColor = Color.CornflowerBlue.ToVector3();

            // Uses the same region translation and fog as the opaque pass, so the two layers line
            // up.
            Matrix WorldMatrix = Matrix.CreateTranslation(new Vector3(ParentRegion.RegionPosition.X, 0, ParentRegion.RegionPosition.Z));

            MainGame.PhoneBlockEffectTranslucent.World = WorldMatrix;
            MainGame.PhoneBlockEffectTranslucent.View = PeldezaGame.GameCamera.View;
            MainGame.PhoneBlockEffectTranslucent.Projection = PeldezaGame.GameCamera.Projection;
            MainGame.PhoneBlockEffectTranslucent.CurrentTechnique.Passes[0].Apply();

            MainGame.GET.GraphicsDevice.SetVertexBuffer(TempBuffer.BufferVertices);
            MainGame.GET.GraphicsDevice.Indices = TempBuffer.BufferIndices;
            MainGame.GET.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, TempBuffer.UsedVertexCount, 0, TempBuffer.UsedPrimitiveCount);

            // Counts the region again, so a region with water adds two to RegionsDrawnThisFrame.
            World.GET.RegionsDrawnThisFrame++;
            World.GET.TrisDrawnThisFrame += TempBuffer.UsedPrimitiveCount;
        }

        /// <summary>
        /// Resets only the write state to primary. Buffers and rendering flags are kept.
        /// </summary>
        public void NullSceneObjects()
        {
            WhichBufferIsRenderingNext = BufferState.PRIMARY_RENDERING;
            History.Add(ParentRegion.RegionPosition + " - Scene objects nulled by force.");
        }

        /// <summary>
        /// Names which buffer takes the next write, as used by WhichBufferIsRenderingNext.
        /// </summary>
        private enum BufferState
        {
            PRIMARY_RENDERING,
            SECONDARY_RENDERING
        }
    }
}
