/*
 * Lists the two picture file formats, PNG and JPEG.
 */
namespace Craft_World.Save
{
    public enum PictureFormat
    {
        Png,
        Jpeg
    }
}
