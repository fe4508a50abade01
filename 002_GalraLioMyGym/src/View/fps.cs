/*
 * Draws an on-screen frame-rate readout. It counts frames over half-second windows of real time
 * and shows the last window's rate and the matching frame time.
 */
namespace GalraLio.MyGym.View
{
using UnityEngine;

public class fps : MonoBehaviour
{   
    float deltaTime = 0.0f;
    int counter = 9;
    int triangles;

    private const float fpsMeasurePeriod = 0.5f;
    private int fpsAccumulator = 0;
    private float fpsNextPeriod = 0;
    private float currentFps;

    void Awake() {
        Application.targetFrameRate = 300; 
    }

    void Start () {
        fpsNextPeriod = GalraLio.Time.realtimeSinceStartup + fpsMeasurePeriod; 
    }

    void Update(){
    	fpsAccumulator++;
        if (GalraLio.Time.realtimeSinceStartup > fpsNextPeriod)
        {
            // Thirty frames in a 0.5 s window give 60 fps. Adding the period to the old deadline
            // keeps the windows on a fixed schedule.
            currentFps = (float) fpsAccumulator/fpsMeasurePeriod;
            fpsAccumulator = 0;
            fpsNextPeriod += fpsMeasurePeriod;
        }
        // Before the first window closes, currentFps is 0, so this is infinity and the label reads
        // Infinity ms and 0 fps.
        deltaTime = 1f/currentFps;
    }
    
    void OnGUI(){
    	int w = Screen.width, h = Screen.height;
		GUIStyle style = new GUIStyle();
 
	// Label height and font size are 2/50 of the screen height in integer math, which is 43 px at
	// a height of 1080.
	Rect rect = new Rect(0, 0, w, h * 2 / 50);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 50;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);

    float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
        
		string text = string.Format("{0:0.0} ms ({1:0.} fps) tris : {2}K  (Detail : {3})", 
msec, fps, triangles/1000, counter);
		GUI.Label(rect, text, style);
    } 
}
}
