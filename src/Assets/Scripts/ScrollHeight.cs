/*
 * Sizes this panel to fill the canvas height below its own position, and shows the Leaders object
 * when there is room.
 */
using UnityEngine;

public class ScrollHeight : MonoBehaviour
{
    public GameObject Canvas, Leaders;
    public float Offset = 40f;

    private void Start() {
        // The anchored y is typically negative below the anchor. For example, a canvas of 800 with
        // a y of -300 gives 500, and then 460 after the 40 offset.
        float height = Canvas.GetComponent<RectTransform>().sizeDelta.y + GetComponent<RectTransform>().anchoredPosition.y;
        // When the height is 100 or less, it is used as is and Leaders stays hidden.
        if (height > 100) { 
            height -= Offset; 
            if (Leaders != null) { Leaders.SetActive(true); }
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);
    }

    public static Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }

    // Update is called once per frame
    void Update()
    {   
    }
}
