// Stand-in for the LeChuck API client (a game portal's stats and ads server): namespace
// LeChuckAPI holds the LeChuckAPI singleton whose `api` field is the client. The instance is
// dropped on Engine.Resetting.
using LeChuckAPI.Api;

namespace LeChuckAPI
{
    public class LeChuckAPI
    {
        private static LeChuckAPI instance;

        public ApiClient api = new ApiClient();

        static LeChuckAPI()
        {
            UnityEngine.Engine.Resetting += () => instance = null;
        }

        public static LeChuckAPI getInstance()
        {
            if (instance == null)
            {
                instance = new LeChuckAPI();
            }
            return instance;
        }
    }
}
