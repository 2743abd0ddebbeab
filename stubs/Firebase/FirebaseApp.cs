// Stand-in for the Firebase app core (Firebase, Firebase.Unity.Editor): dependencies always available,
// one default app; the editor database URL is accepted (there is one in-memory database per process).
using System;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        static readonly FirebaseApp defaultInstance = new FirebaseApp();

        FirebaseApp() { }

        public static FirebaseApp DefaultInstance { get { FirebaseLoop.Ensure(); return defaultInstance; } }

        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
        public static FrameTask FixDependenciesAsync() { return FrameTask.Later(); }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
        }
    }
}
