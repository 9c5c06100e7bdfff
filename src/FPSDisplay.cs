/*
 * Draws a frame-rate counter in the top-left corner across scene loads, green at 50 fps or more,
 * yellow below 50 and red below 30.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    private Color textColor;
     
    public FPSDisplay()
    {
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
    void Update() {
            
        // Exponential smoothing moves the average 10% toward each new frame time: from 0.016 s, a
        // 0.026 s frame gives 0.017 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
            
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
            
        // Sizes scale with screen height: on a screen 1000 pixels high the box is 20 pixels tall
        // and the font size is 30.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 3 / 100;
        textColor = Color.green;
        if (fps < 50) {
            textColor = Color.yellow;
            if (fps < 30) {
                textColor = Color.red;
            }
        }
        style.normal.textColor = textColor;
            
        // Argument 1 is fps with no decimals and argument 0 is milliseconds with one decimal, as
        // in 60 fps (16.7 ms).
        string text = string.Format("{1:0.} fps ({0:0.0} ms)", msec, fps);
        GUI.Label(rect, text, style);
    }

}
