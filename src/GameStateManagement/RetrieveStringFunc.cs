/*
 * Callback that receives a single string.
 */
namespace GameStateManagement
{
    public delegate void RetrieveStringFunc(string in_String);
}
