// Stand-in for the App42 user service (com.shephertz.app42.paas.sdk.csharp.user): users and their
// profiles come from App42Data. Error codes: 2001 when creating a user that exists, 2002 when
// authentication fails.
using System.Collections.Generic;
using System.Linq;

namespace com.shephertz.app42.paas.sdk.csharp.user
{
    public class User
    {
        public string userName;
        private readonly Profile _profile = new Profile();

        public string GetUserName()
        {
            return userName;
        }

        public Profile GetProfile()
        {
            return _profile;
        }

        public class Profile
        {
            private string _firstName;
            private string _mobile;

            public string GetFirstName()
            {
                return _firstName;
            }

            public void SetFirstName(string firstName)
            {
                _firstName = firstName;
            }

            public string GetMobile()
            {
                return _mobile;
            }

            public void SetMobile(string mobile)
            {
                _mobile = mobile;
            }
        }
    }

    public class UserService
    {
        /// <summary>Answers the User when the password matches; a seeded user without a password takes any.</summary>
        public void Authenticate(string userName, string password, App42CallBack callBack)
        {
            App42Data.UserEntry entry;
            if (userName == null || !App42Data.Users.TryGetValue(userName, out entry)
                || (entry.Password != null && entry.Password != password))
            {
                callBack.OnException(new App42Exception("UserName/Password did not match. Authentication Failed.", 2002));
                return;
            }

            callBack.OnSuccess(ToUser(entry));
        }

        public void CreateUser(string userName, string password, string emailId, App42CallBack callBack)
        {
            if (App42Data.Users.ContainsKey(userName))
            {
                callBack.OnException(new App42Exception("The request parameters are invalid. Username '" + userName + "' already exists.", 2001));
                return;
            }

            // The emailId argument is dropped in this stub, so its users keep no email, unlike
            // App42, which stores the email given at creation.
            var entry = new App42Data.UserEntry {Name = userName, Password = password};
            App42Data.Users[userName] = entry;
            callBack.OnSuccess(ToUser(entry));
        }

        /// <summary>Answers an IList&lt;User&gt; with the known users among userNames, in that order; unknown names are left out.</summary>
        public void GetUsers(IList<string> userNames, App42CallBack callBack)
        {
            IList<User> users = userNames.Where(n => n != null && App42Data.Users.ContainsKey(n))
                .Select(n => ToUser(App42Data.Users[n])).ToList();
            callBack.OnSuccess(users);
        }

        private static User ToUser(App42Data.UserEntry entry)
        {
            var user = new User {userName = entry.Name};
            user.GetProfile().SetFirstName(entry.FirstName);
            user.GetProfile().SetMobile(entry.Mobile);
            return user;
        }
    }
}
