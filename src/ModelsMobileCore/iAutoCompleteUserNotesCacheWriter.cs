/*
 * Saves the autocomplete user-notes package to disk and loads it back.
 */
namespace ModelsMobileCore
{
    public interface IAutoCompleteUserNotesCacheWriter
    {
        void WriteToDisk(AutoCompleteUserNotesPackage cache);
        AutoCompleteUserNotesPackage GetFromDisk();
    }
}
