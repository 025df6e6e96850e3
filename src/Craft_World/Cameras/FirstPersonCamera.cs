namespace Craft_World.Cameras
{
    /// <summary>
    /// Switches of the first person camera.
    /// </summary>
    public static class FirstPersonCamera
    {
        /// <summary>Set by the movecamera command: the camera is placed by script, so it holds still (no shake).</summary>
        public static bool AutoFlyModeHack;
    }
}
