/*
 * Holds the state of one block being damaged: its position, six per-face flags, damage and health
 * values, block type, and the local time the record was created.
 */
using System;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;

namespace Craft_World
{
    public class DamageBlock
    {
        public Vector3 Pos;
        public bool Xp, Xn, Yp, Yn, Zp, Zn;

        public float Damage;
        public float Health;
        public float MaxHealth;

        public BlockType BlockType;
        public DateTime Created;

        public DamageBlock()
        {
            Created = DateTime.Now;
        }
    }
}
