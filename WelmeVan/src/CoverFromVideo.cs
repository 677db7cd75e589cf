using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using WelmeVan;

namespace LANVENIXToolFuction
{
    /// <summary>
    /// Makes the list items of added video files, thumbnails included, one at a time on a
    /// background thread, and hands each to actAddVideoItem.
    /// </summary>
    public class CoverFromVideo
    {
        private static readonly Lazy<CoverFromVideo> _instance = new Lazy<CoverFromVideo>(() => new CoverFromVideo());
        public static CoverFromVideo Instance => _instance.Value;

        /// <summary>
        /// Called with true and the item when a video is ready, with false and null when it
        /// failed.
        /// </summary>
        public Action<bool, LocalVideoItem> actAddVideoItem;

        private readonly BlockingCollection<string> _queue = new BlockingCollection<string>();
        private int _left;

        private CoverFromVideo()
        {
            new Thread(Work) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
        }

        /// <summary>
        /// Queues the video file; its item comes later through actAddVideoItem.
        /// </summary>
        public void GetVideoItem(string path)
        {
            Interlocked.Increment(ref _left);
            _queue.Add(path);
        }

        /// <summary>
        /// How many queued videos are not ready yet.
        /// </summary>
        public int GetAddLeftCount()
        {
            return _left;
        }

        private void Work()
        {
            foreach (string path in _queue.GetConsumingEnumerable())
            {
                LocalVideoItem item = null;
                try
                {
                    item = new LocalVideoItem();
                    item.sName = Path.GetFileNameWithoutExtension(path);
                    item.sPath = path;
                    string thumbPath = "";
                    item.imgThumbPic = MainVM.Instance.GetThumbnailPath(path, ref thumbPath);
                    item.sThumbPicPath = thumbPath;
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message);
                    item = null;
                }
                Interlocked.Decrement(ref _left);
                actAddVideoItem?.Invoke(item != null, item);
            }
        }
    }
}
