/*
 * Holds per-store share links for Android, iOS and Amazon, plus a list of content share entries,
 * created empty, each pairing an id with a title and a message.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShareInfo {
    public string androidLink;
    public string iosLink;
    public string amazonLink;

    public List<ContentShare> contentShares;

    public ShareInfo()
    {
        contentShares = new List<ContentShare> ();
    }

    public class ContentShare
    {
        public string id;
        public string title;
        public string message;

        public ContentShare(string _id, string _title, string _message)
        {
            id = _id;
            title = _title;
            message = _message;
        }
    }
}
