// Stand-in for the game's server: login, feedback, rating and client error reports.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        public LoginMessage.ResponseData OnLogin(UserData user, LoginMessage.RequestData request)
        {
            var loggedIn = FindUser(request.UserId);
            if (loggedIn == null)
            {
                return new LoginMessage.ResponseData { Result = false, ErrorMessage = "No user " + request.UserId };
            }
            return new LoginMessage.ResponseData { Result = true, UserData = loggedIn };
        }

        public SubmitUserFeedbackMessage.ResponseData OnSubmitUserFeedback(UserData user,
            SubmitUserFeedbackMessage.RequestData request)
        {
            Print(string.Format("Feedback from user {0}: {1}", user.UserId, request.Content));
            return new SubmitUserFeedbackMessage.ResponseData();
        }

        public RateTheAppMessage.ResponseData OnRateTheApp(UserData user, RateTheAppMessage.RequestData request)
        {
            user.RatedUs = true;
            Print(string.Format("User {0} rated the app", user.UserId));
            return new RateTheAppMessage.ResponseData();
        }

        public ClientReportErrorMessage.ResponseData OnClientReportError(UserData user,
            ClientReportErrorMessage.RequestData request)
        {
            Print(string.Format("Client {0} of user {1} reports {2}: {3} {4}", request.Platform, user.UserId,
                request.LogType, request.Log, request.Stacktrace.Replace('\n', ' ').Trim()));
            return new ClientReportErrorMessage.ResponseData();
        }
    }
}
