// Stand-in for Plugin.Share (see README): a share hands its message to the host, as a phone's share sheet would receive it.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public enum ShareUIActivityType
    {
        Mail
    }

    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
        public ShareUIActivityType[] ExcludedUIActivityTypes { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        // host: the share sheet receives a message.
        public static event Action<ShareMessage, ShareOptions> Shared;

        public static bool IsSupported => true;

        public static IShare Current { get; } = new ShareSheet();

        class ShareSheet : IShare
        {
            public Task<bool> Share(ShareMessage message, ShareOptions options = null)
            {
                Shared?.Invoke(message, options);
                return Task.FromResult(true);
            }
        }
    }
}
