/*
 * Save action passed to the save methods; it has a single value.
 */
namespace SoldeVex.PriveBex.Data.Element
{
    public enum ActionSave
    {
        Save
    }
}
