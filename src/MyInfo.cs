/*
 * Holds a user's id, first and last name, and a nested picture record whose data carries a url and
 * a silhouette flag, which isSilhouette exposes read-only.
 */
using UnityEngine;

public class MyInfo
{
    public class Picture
    {
        public class PictureInfo
        {
            public string url;
            public bool is_silhouette;

            public bool isSilhouette
            {
                get { return this.is_silhouette; }
            }
        }

        public PictureInfo data;
    }
    
    public string id;
    public string first_name;
    public string last_name;
    public Picture picture;

}
