// Stand-in for the Android platform's Android.Util namespace, which src/Tools.cs imports
// and uses nothing from; no Android platform is built here.
namespace Android.Util
{
}
