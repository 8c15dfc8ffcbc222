using UnityEngine;

// A variable that mirrors another one: Parent = "DataCore.Asset.Prop".
public class DependentVariable : SharedVariable, ISharedPropertyUser
{
    public string Parent;

    SharedVariable Source;

    void Update()
    {
        // The parent may not exist yet, so the lookup is retried every frame
        if (Source == null && Parent != null)
        {
            Source = InteractionSystem.Depend(null, this, Parent);
            if (Source != null)
            {
                PropertyUpdated();
            }
        }
    }

    public void PropertyUpdated()
    {
        Set(Source.Value, true);
    }
}
