namespace Ula.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// A frame time in ms as frames per second.
        /// </summary>
        public static double ToFPS( this double frametime )
        {
            return 1000 / frametime;
        }
    }
}
