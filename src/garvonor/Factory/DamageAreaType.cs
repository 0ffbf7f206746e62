/*
 * Damage area kinds numbered from 1, so the default value 0 names no member.
 */
namespace garvonor.Factory
{
    public enum DamageAreaType
    {
        Fire = 1,
        Piercing = 2,
    };
}
