/*
 * Two shapes; Rectangle is the default value 0.
 */
namespace commerce.Controls
{
    public enum BoxViewExShape
    {
        Rectangle,
        Circle
    }
}
