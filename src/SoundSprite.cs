/*
 * Keeps its GameObject alive across scene loads by calling DontDestroyOnLoad in Awake.
 */
using UnityEngine;
public class SoundSprite : MonoBehaviour
{
    public SoundSprite()
    {

    }

    void Awake()

    {

        DontDestroyOnLoad(this.gameObject);

    }


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

}
