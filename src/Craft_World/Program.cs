/*
 * Entry point: creates the game, runs its loop and disposes it afterwards.
 */
namespace Craft_World
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (MainGame game = new MainGame())
            {
                game.Run();
            }
        }
    }
}
