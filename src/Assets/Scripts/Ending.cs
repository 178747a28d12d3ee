using UnityEngine;

public class Ending : MonoBehaviour
{
    public GameObject End;
    int y;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(y < 700)
        {
            y++;
        }
        // Rises one unit per frame from -700, stopping at 0.
        End.transform.localPosition = new Vector3(0, -700 + y, 0);
    }
}
