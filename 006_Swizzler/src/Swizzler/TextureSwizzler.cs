namespace Swizzler
{
    /// <summary>
    /// Holds no state and defines no members beyond the empty constructor.
    /// </summary>
    public class TextureSwizzler
    {
        public TextureSwizzler()
        {
        }
    }
}
