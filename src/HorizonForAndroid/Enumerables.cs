/*
 * Numeric enumerations for circle colour and size, note-editing modes and new-item add modes. The
 * explicit values fix each member's integer, so reordering the members does not change them.
 */
namespace HorizonForAndroid
{
    public enum CircleColor
    {
        Red = 1,
        White = 2
    }

    public enum CircleSize
    {
        Small = 1,
        Large = 2
    }

    public enum EditNoteMode
    {
        EditItem = 1,
        EditMyItem = 2,
        EditMyItemBlank = 3,
        EditItemReco = 4,
        EditMyItemReco = 5,
        EditMyItemRecoBlank = 6,
    }

    public enum NewItemAddMode
    {
        NoNav = 0,
        Photo = 1,
        PhotoPlus = 2,
        NormalEdit = 3,
        Gallery = 4,
        GalleryPlus = 5
    }
}
