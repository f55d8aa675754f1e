/*
 * Holds one text style name constant, whose value equals its member name.
 */
namespace IxtaZa
{
    public static class TextStyle
    {
        public const string Hk_text_style_Arial = "Hk_text_style_Arial";
    }
}
