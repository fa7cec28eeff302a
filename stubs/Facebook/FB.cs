// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB and its result types): login state and link sharing, printed instead of posted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    /// <summary>What one ShareLink would have posted.</summary>
    public class SharedLink
    {
        public Uri ContentURL;
        public string ContentTitle;
        public string ContentDescription;
        public Uri PhotoURL;

        public override string ToString()
        {
            return ContentTitle + " | " + ContentDescription + " | " + ContentURL + " | " + PhotoURL;
        }
    }

    public static class FB
    {
        private class Result : ILoginResult, IShareResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string PostId { get; set; }
        }

        private static readonly List<SharedLink> _shares = new List<SharedLink>();

        static FB()
        {
            IsLoggedIn = LoggedInSetting();
            Host.Resetting += () =>
            {
                IsLoggedIn = LoggedInSetting();
                _shares.Clear();
            };
        }

        /// <summary>Starts as env FACEBOOK_LOGGED_IN says ("true"); LogInWithReadPermissions and LogOut change it.</summary>
        public static bool IsLoggedIn { get; private set; }

        /// <summary>Every link shared since start or the last Host.Reset, oldest first.</summary>
        public static IList<SharedLink> Shares
        {
            get { return _shares.AsReadOnly(); }
        }

        public static SharedLink LastShare
        {
            get { return _shares.Count == 0 ? null : _shares[_shares.Count - 1]; }
        }

        private static bool LoggedInSetting()
        {
            return string.Equals(Environment.GetEnvironmentVariable("FACEBOOK_LOGGED_IN"), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The player accepts the login dialog: logged in on the next frame, then the callback.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Unlike the real SDK, where the player may cancel the login dialog, this stub logs in
            // every time, ignores the permissions and does not require FB.Init first.
            Host.Post(() =>
            {
                IsLoggedIn = true;
                if (callback != null)
                {
                    callback(new Result());
                }
            });
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // Nothing is posted, unlike the real SDK, which opens a share dialog: the link is only
            // recorded and printed. The callback always gets a made-up PostId, with no error and
            // no cancel.
            SharedLink share = new SharedLink { ContentURL = contentURL, ContentTitle = contentTitle, ContentDescription = contentDescription, PhotoURL = photoURL };
            _shares.Add(share);
            Console.WriteLine("Facebook share: " + share);
            string postId = Guid.NewGuid().ToString("N").Substring(0, 15);
            Host.Post(() =>
            {
                if (callback != null)
                {
                    callback(new Result { PostId = postId });
                }
            });
        }
    }
}
