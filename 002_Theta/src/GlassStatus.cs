/*
 * Names five status categories that a glass entry can carry.
 */
namespace Theta
{
    public enum GlassStatus { Standard, Preferred, Obsolete, Special, Melt }
}
