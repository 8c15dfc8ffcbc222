using System.Globalization;
using UnityEngine;

// Base of the runtime effects ModelTweakClicker creates by name. Not a MonoBehaviour:
// the clicker fills the public string fields from the XML, sets gameObject and EnabledValue,
// then Apply adds the components that do the work.
public class DynamicBehaviour
{
    public GameObject gameObject;

    // "1" always, "[Prop]" while Prop is 1, "[!Prop]" while it is not, "[Prop|v]" while it equals v
    public string EnabledValue = "1";

    public virtual Created Apply()
    {
        return new Created(null, null);
    }

    // Adds effect component T to the part, hands it the enabled condition and returns it as Created
    protected Created Add<T>(System.Action<T> setup) where T : Effect
    {
        T E = gameObject.AddComponent<T>();
        E.Enabled = EnabledValue;
        setup(E);
        return new Created(new MonoBehaviour[] { E }, null);
    }

    // What an Apply made, so Unapply can destroy it
    public class Created
    {
        public MonoBehaviour[] Behaviours;
        public GameObject[] Objects;

        public Created(MonoBehaviour[] behaviours, GameObject[] objects)
        {
            Behaviours = behaviours;
            Objects = objects;
        }
    }

    // Base of the components the effects add: reads values that may be bound to a property
    // ("[Prop]") and the enabled condition, every frame.
    public class Effect : MonoBehaviour, ISharedPropertyUser
    {
        public string Enabled = "1";

        protected const float TwoPi = 6.2831853f;

        public void PropertyUpdated()
        {
        }

        protected SharedVariable Var(string Name)
        {
            return InteractionSystem.Depend(gameObject, this, Name);
        }

        // A number, or the current value of the bound property "[Prop]"; 0 when not (yet) available
        protected float Number(string S)
        {
            float F = 0f;
            if (!string.IsNullOrEmpty(S) && S[0] == '[')
            {
                SharedVariable V = Var(S.Substring(1, S.Length - 2));
                if (V != null)
                {
                    float.TryParse(V.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out F);
                }
                return F;
            }
            float.TryParse(S, NumberStyles.Float, CultureInfo.InvariantCulture, out F);
            return F;
        }

        // The bound property's value as a fraction of its range, or the number as a percentage
        protected float Fraction(string S)
        {
            if (!string.IsNullOrEmpty(S) && S[0] == '[')
            {
                SharedVariable V = Var(S.Substring(1, S.Length - 2));
                if (V == null || V.Maximum == V.Minimum)
                {
                    return 0f;
                }
                float F = (Number(S) - V.Minimum) / (V.Maximum - V.Minimum);
                return F < 0f ? 0f : (F > 1f ? 1f : F);
            }
            return Number(S) / 100f;
        }

        // "x,y,z" (missing parts 0) and "r,g,b,a" (missing alpha 1)
        protected static Vector3 Vector(string S)
        {
            float[] C = Floats(S, 0f);
            return new Vector3(C[0], C[1], C[2]);
        }

        protected static Color Colour(string S)
        {
            float[] C = Floats(S, 1f);
            return new Color(C[0], C[1], C[2], C[3]);
        }

        // Sets a colour property of the part's material
        protected void SetMaterialColour(string Name, Color C)
        {
            Renderer R = GetComponent<Renderer>();
            if (R != null && R.material != null)
            {
                R.material.SetColor(Name, C);
            }
        }

        static float[] Floats(string S, float Last)
        {
            string[] P = (S ?? string.Empty).Split(',');
            float[] C = new float[] { 0, 0, 0, Last };
            for (int i = 0; i < 4 && i < P.Length; i++)
            {
                float.TryParse(P[i], NumberStyles.Float, CultureInfo.InvariantCulture, out C[i]);
            }
            return C;
        }

        // Evaluates Enabled against the bound property's current value
        protected bool Active()
        {
            if (string.IsNullOrEmpty(Enabled) || Enabled[0] != '[')
            {
                return Enabled != "0";
            }
            string Inner = Enabled.Substring(1, Enabled.Length - 2);
            bool Not = Inner.StartsWith("!");
            if (Not)
            {
                Inner = Inner.Substring(1);
            }
            string[] Ops = Inner.Split('|');
            SharedVariable V = Var(Ops[0]);
            if (V == null)
            {
                return false;
            }
            bool Match = Ops.Length > 1 ? V.Value == Ops[1] : Number("[" + Ops[0] + "]") == 1f;
            return Match != Not;
        }
    }
}
