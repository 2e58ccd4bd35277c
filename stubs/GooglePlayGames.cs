// Stand-in for Google Play Games sign-in: the device's signed-in user, which the host sets.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public string SignedInUserId = "";
        public string SignedInUserName = "";

        // The code the game's server exchanges for the user; empty when nobody is signed in.
        public string GetServerAuthCode() => SignedInUserId;
        public string GetUserDisplayName() => SignedInUserName;
    }
}
