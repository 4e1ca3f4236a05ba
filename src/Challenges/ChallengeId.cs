/*
 * Declares the set of challenge identifiers as a single enum, whose values are implicitly numbered
 * from zero in the listed order.
 */
namespace TordeMex.Challenges
{
    public enum ChallengeId
    {
        Sharpshooter,
        Untouchable,
        SerialClutcher,
        Marathon,
        Underdog,
        Pacifist,
        Rampage,
        HitStreak,
        BounceLord,
        TrickShot,
        CrowdControl,
        Snipe,
        Pyromaniac,
        Overload,
        ColdBlooded,
        PlagueDoctor,
        Landslide,
        IntoTheVoid
    }
}
