/*
 * Holds effect settings (shape, size, inner padding, value and two flags) as plain inspector
 * fields with no behaviour.
 */
using UnityEngine;

public class AreaOfEffect : MonoBehaviour
{
    public enum EffectShape
    {
        square,
        sphere,
        tunnel
    }

    public bool PreventClustering;
    public bool PreventCasting;
    public EffectShape Shape = EffectShape.sphere;
    public float Size = 1.0f;
    public float InnerPadding = 0.25f;
    public float Value;
}
