/*
 * Two enums name the head shapes a stand look can pick and the projectile kinds passed to volleys;
 * every member has an explicit value, so inserting or reordering members keeps existing numbers.
 */
namespace BizarreJoJoStands
{
    public enum HeadStyle
    {
        Hair = 0,
        Helmet = 1,
        Ears = 2,
        Curls = 3,
        Pompadour = 4,
        Crest = 5,
        Plume = 6,
        Bird = 7,
        Plain = 8,
    }

    public enum ProjectileKind
    {
        Knife = 0,
        Emerald = 1,
        Fireball = 2,
        Nail = 3,
        SpinNail = 4,
        Bearing = 5,
        Blade = 6,
        Tank = 7,
        Shard = 8,
        Beetle = 9,
        Capsule = 10,
        Page = 11,
        Bubble = 12,
        Disc = 13,
        HomingNail = 14,
        Tracer = 15,
        AirBomb = 16,
        GoBeyond = 17,
        LightSpear = 18,
    }
}
