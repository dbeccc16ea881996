/*
 * Exposes one read-only string that an implementer offers as its text for searching.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public interface ISearchableItem
    {
        string SearchableText { get; }
    }
}
