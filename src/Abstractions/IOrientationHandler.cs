/*
 * Contract for forcing the screen into landscape, portrait or any orientation.
 */
namespace RENNEDEX.Abstractions
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
        void ForcePortrait();
        void ForceAllOrientations();
    }
}
