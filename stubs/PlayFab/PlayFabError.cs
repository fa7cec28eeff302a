// Stand-in for the PlayFab client SDK: the error a failed call reports (PlayFab.PlayFabError).
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public override string ToString()
        {
            return ErrorMessage;
        }
    }
}
