namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// Settings of the sky dome (console: setskysamples, setskyfog, setskyexposure).
    /// </summary>
    public class SkyDomeParameters
    {
        /// <summary>Rings of colour samples from the horizon to the top of the dome.</summary>
        public int NumSamples = 16;

        /// <summary>How far the horizon's haze reaches up the dome.</summary>
        public float FogDensity = 0.5f;

        /// <summary>Brightness of the sky's colours.</summary>
        public float Exposure = 1f;
    }
}
