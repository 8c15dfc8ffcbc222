// Told when a SharedVariable it depends on changes.
public interface ISharedPropertyUser
{
    void PropertyUpdated();
}
