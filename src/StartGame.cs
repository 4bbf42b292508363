using UnityEngine;

public class StartGame : MonoBehaviour
{
    private float nowTime;
    // Use this for initialization
    void Start()
    {
        // Starting at 1.5 sets the phase of the sway.
        nowTime = 1.5f;
    }

    // Update is called once per frame
    void Update()
    {
        nowTime += Time.deltaTime;
        // A sideways sway of sin(5t)/500 units per frame.
        transform.Translate(new Vector2(Mathf.Sin(5 * nowTime) / 500, 0));
    }
}
