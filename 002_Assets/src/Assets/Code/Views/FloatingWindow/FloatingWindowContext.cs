namespace Assets.Code.Views.FloatingWindow
{
    /// <summary>
    /// What a floating prompt shows.
    /// </summary>
    public class FloatingWindowContext
    {
        public string Content;
        public FloatingWindowType Type;

        /// <summary>
        /// How many prompt heights it shows above its place (prompts opened together stack upwards).
        /// </summary>
        public float Offset;
    }
}
