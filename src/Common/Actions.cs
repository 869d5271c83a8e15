/*
 * Generic no-op usable wherever an Action<T> callback is required.
 */
namespace Common
{
    public static class Actions
    {
        public static void DoNothing<T>(T argument)
        {
        }
    }
}
