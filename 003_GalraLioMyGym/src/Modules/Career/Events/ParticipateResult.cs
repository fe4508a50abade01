/*
 * Participation outcomes: CanParticipate, or one of three reasons blocking it.
 */
namespace GalraLio.MyGym.Modules.Career.Events{

    public enum ParticipateResult {
        CanParticipate,
        LowOnStats,
        LowOnLevel,
        Busy
    }
}
