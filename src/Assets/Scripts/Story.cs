/*
 * Shows a three-page intro while Save.sa.Play is false, with the Stoper object active. Each
 * OnStory call plays a sound and advances StoryMode; reaching 3 sets Play true and hides Stoper.
 */
using UnityEngine;
using UnityEngine.UI;

public class Story : MonoBehaviour
{
    public Text story;
    int StoryMode;
    public AudioSource audioSource;
    public AudioClip SE;
    // Start is called before the first frame update
    void Start()
    {
        if(!Save.sa.Play)
        {
            transform.Find("Stoper").gameObject.SetActive(true);
            StoryPlay();
        }
    }
    void StoryPlay()
    {
        switch(StoryMode)
        {
            case 0:
                story.text = "这是一个剑与魔法的世界";
                break;
            case 1:
                story.text = "在它的某个角落\n有着一个魔王\n它的存在使人们\n陷入了无边的恐怖中";
                break;
            case 2:
                story.text = "请你成为勇者\n去打倒魔王\n拯救这个\n世界吧";
                break;
            case 3:
                Save.sa.Play = true;
                transform.Find("Stoper").gameObject.SetActive(false);
                break;
        }
    }
    public void OnStory()
    {
        audioSource.PlayOneShot(SE);
        // Once StoryMode passes 3 no case matches, so further calls only play the sound.
        StoryMode++;
        StoryPlay();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
