// Stands for the Android.Graphics.TypefaceStyle enum of Mono.Android (text spans name it; nothing is drawn).
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Bold = 1
    }
}
