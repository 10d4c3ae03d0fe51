/*
 * Names three label value sets: primary, secondary and current.
 */
namespace MkMachine
{
    public enum LabelValueSetIds
    {
        Primary,
        Secondary,
        Current
    }
}
