namespace Craft_World.WorldEngine
{
    /// <summary>
    /// An enumeration representing the current generation state of a section while being processed by regionPipeline
    /// </summary>
    public enum ProcessStage
    {
        /// <summary>
        /// Unused is zero and so the default. The later members follow the pipeline from queueing
        /// through generation, lighting and building to Ready, so their values rise as a section
        /// advances.
        /// </summary>
        Unused,
        /// <summary>
        /// This state happens when it's moved from generationQueue to regionQueue, then immediately changed to Generating.
        /// </summary>
        JustUsed,
        /// <summary>
        /// When entered into generation queue, this is the state...
        /// </summary>
        AwaitingGenerate,
        /// <summary>
        /// Once taken from generation queue to regionQueue, this is the state...
        /// </summary>
        Generating,
        /// <summary>
        /// When entered into lighting queue, this is the state...
        /// </summary>
        AwaitingLighting,
        /// <summary>
        /// When taken from lighting queue to regionQueue, this is the state...
        /// </summary>
        Lighting,
        /// <summary>
        /// When taken from regionQueue to regionBuildQueue, this is the state...
        /// </summary>
        Building,
        /// <summary>
        /// When being rendered.
        /// </summary>
        Ready
    }
}
