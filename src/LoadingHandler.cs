/*
 * Runs on the loading screen. It fixes the data set once, tags analytics with it, scales the
 * backdrop to cover the camera and starts loading the Play scene asynchronously.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class LoadingHandler : MonoBehaviour
{
    public tk2dCamera cam;
    
    // Use this for initialization
    void Start()
    {        
        // A first install, with no "options" saved yet, gets NEW. An existing player without a
        // DataSet gets OLD. Once stored, the value is not changed here.
        if( !PlayerPrefs.HasKey( "DataSet" ) )
        {
            if( !PlayerPrefs.HasKey( "options" ) )
                PlayerPrefs.SetString( "DataSet", "NEW" );
            else
                PlayerPrefs.SetString( "DataSet", "OLD" );
        }
        
        DWATTLight.Prefix = "." + PlayerPrefs.GetString( "DataSet" );
        DWATTLight.logEvent( "LoadCompleteTime",  Time.realtimeSinceStartup.ToString() , "IN" );

        StretchScale();
        
        Application.LoadLevelAsync("Play");
        Handheld.StartActivityIndicator();
    }
    
    void StretchScale()
    {
        Texture tex = renderer.sharedMaterial.mainTexture;
        
        Rect extent = cam.ScreenExtents;
        float aspect = (float) tex.width / tex.height;      
        float ext_aspect = extent.width / extent.height;
        
        // Cover fit: a 2:1 texture on a 1.5 screen is scaled to the screen height with width 2h,
        // so it overflows the sides rather than leaving bars.
        if(aspect > ext_aspect)
        {
            transform.localScale = new Vector3(extent.height * aspect, extent.height, 1.0f);
        }
        else
        {
            transform.localScale = new Vector3(extent.width, extent.width / aspect, 1.0f);
        }
    }
}
