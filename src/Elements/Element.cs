/*
 * Declares eight element kinds as an enum, numbered from zero in order.
 */
namespace TordeMex.Elements
{
    public enum Element
    {
        Fire,
        Lightning,
        Ice,
        Poison,
        Gravity,
        Earth,
        Air,
        Void
    }
}
