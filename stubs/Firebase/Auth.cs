// Stand-in for Firebase Authentication (Firebase.Auth): a plain in-memory sign-in, not an auth service.
// Anyone may sign in anonymously; e-mail accounts (made by linking) are kept in memory and checked by
// password. Answers and StateChanged come on a later frame; everything is cleared by EngineLoop.Reset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Auth
{
    public interface IUserInfo
    {
        string DisplayName { get; }
        string Email { get; }
        Uri PhotoUrl { get; }
        string ProviderId { get; }
        string UserId { get; }
    }

    public sealed class Credential
    {
        internal readonly string provider, email, password;

        internal Credential(string provider, string email, string password) { this.provider = provider; this.email = email; this.password = password; }
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password) { return new Credential("password", email, password); }
    }

    public sealed class FirebaseUser : IUserInfo
    {
        sealed class ProviderInfo : IUserInfo
        {
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public Uri PhotoUrl { get; set; }
            public string ProviderId { get; set; }
            public string UserId { get; set; }
        }

        readonly List<IUserInfo> providers = new List<IUserInfo>();

        internal FirebaseUser(string userId) { UserId = userId; IsAnonymous = true; }

        public string UserId { get; }
        public bool IsAnonymous { get; private set; }
        public string Email { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>
        /// Always null in this stub, whereas Firebase returns the photo URL stored for the user.
        /// </summary>
        public Uri PhotoUrl { get { return null; } }
        public string ProviderId { get { return "firebase"; } }
        public IEnumerable<IUserInfo> ProviderData { get { return providers.ToList(); } }

        // Linking an e-mail credential keeps the user and its id, and makes it an e-mail account.
        public FrameTask<FirebaseUser> LinkWithCredentialAsync(Credential credential)
        {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            return FrameTask<FirebaseUser>.Later(() =>
            {
                if (credential == null || credential.provider != "password") throw new FirebaseException(1, "The supplied auth credential is malformed or has expired.");
                if (providers.Any(p => p.ProviderId == credential.provider)) throw new FirebaseException(1, "User has already been linked to the given provider.");
                FirebaseAuth.CheckEmailAndPassword(credential.email, credential.password, true);
                if (auth.accounts.ContainsKey(credential.email)) throw new FirebaseException(1, "This credential is already associated with a different user account.");
                auth.accounts[credential.email] = new KeyValuePair<string, FirebaseUser>(credential.password, this);
                IsAnonymous = false;
                Email = credential.email;
                providers.Add(new ProviderInfo { ProviderId = credential.provider, Email = credential.email, UserId = credential.email });
                return this;
            });
        }

        public override string ToString() { return "FirebaseUser " + UserId; }
    }

    public sealed class FirebaseAuth
    {
        static readonly FirebaseAuth defaultInstance = new FirebaseAuth();
        const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        const int Seed = 1337;

        internal readonly Dictionary<string, KeyValuePair<string, FirebaseUser>> accounts = new Dictionary<string, KeyValuePair<string, FirebaseUser>>();
        readonly HashSet<string> userIds = new HashSet<string>();
        /// <summary>
        /// The fixed seed gives the same sequence of user ids after every ResetAll, whereas
        /// Firebase's user ids are assigned by its servers.
        /// </summary>
        System.Random random = new System.Random(Seed);

        FirebaseAuth() { }

        public static FirebaseAuth DefaultInstance { get { FirebaseLoop.Ensure(); return defaultInstance; } }

        public FirebaseUser CurrentUser { get; private set; }

        // Raised (on the frame loop) when the signed-in user changes.
        public event EventHandler StateChanged;

        // An anonymous user already signed in is kept, as Firebase does; else a new one is made.
        public FrameTask<FirebaseUser> SignInAnonymouslyAsync()
        {
            // These calls answer with a FrameTask finished on a later frame, unlike Firebase,
            // which returns a System.Threading.Tasks.Task.
            return FrameTask<FirebaseUser>.Later(() =>
            {
                if (CurrentUser != null && CurrentUser.IsAnonymous) return CurrentUser;
                SetUser(new FirebaseUser(NewUserId()));
                return CurrentUser;
            });
        }

        public FrameTask<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            return FrameTask<FirebaseUser>.Later(() =>
            {
                CheckEmailAndPassword(email, password, false);
                if (!accounts.TryGetValue(email, out var account))
                    throw new FirebaseException(1, "There is no user record corresponding to this identifier. The user may have been deleted.");
                if (account.Key != password) throw new FirebaseException(1, "The password is invalid or the user does not have a password.");
                SetUser(account.Value);
                return CurrentUser;
            });
        }

        public void SignOut()
        {
            if (CurrentUser == null) return;
            CurrentUser = null;
            FirebaseLoop.Later(RaiseStateChanged);
        }

        void SetUser(FirebaseUser user)
        {
            if (CurrentUser == user) return;
            CurrentUser = user;
            RaiseStateChanged();
        }

        void RaiseStateChanged()
        {
            EventHandler handler = StateChanged;
            if (handler != null) FirebaseLoop.Guard(() => handler(this, EventArgs.Empty));
        }

        string NewUserId()
        {
            string id;
            do id = new string(Enumerable.Range(0, 28).Select(_ => IdChars[random.Next(IdChars.Length)]).ToArray());
            while (!userIds.Add(id));
            return id;
        }

        internal static void CheckEmailAndPassword(string email, string password, bool newPassword)
        {
            // Every failure here carries error code 1, whereas Firebase reports a distinct
            // AuthError code for each cause, such as a badly formatted e-mail or a wrong password.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) throw new FirebaseException(1, "Given String is empty or null.");
            int at = email.IndexOf('@');
            if (at <= 0 || at == email.Length - 1 || email.Contains(" ")) throw new FirebaseException(1, "The email address is badly formatted.");
            if (newPassword && password.Length < 6) throw new FirebaseException(1, "The given password is invalid. Password should be at least 6 characters.");
        }

        internal static void ResetAll()
        {
            FirebaseAuth a = defaultInstance;
            a.CurrentUser = null;
            a.StateChanged = null;
            a.accounts.Clear();
            a.userIds.Clear();
            a.random = new System.Random(Seed);
        }
    }
}
