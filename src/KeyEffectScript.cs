/*
 * Spawns a particle clone at one of three fixed x positions, removes it after 0.4 seconds and
 * plays a sound effect.
 */
using UnityEngine;

public class KeyEffectScript : MonoBehaviour {

    public GameObject Effect01;

	// Use this for initialization
	void Start () {
	
	}

    public void DisplayEffect(int no)
    {
        // Any number other than 1 to 3 leaves x at 0.
        float xpos = 0;
        if(no == 1)
        {
            xpos = -0.14f;
        }
        else if (no == 2)
        {
            xpos = 0.06f;
        }
        else if (no == 3)
        {
            xpos = 0.30f;
        }

        Vector3 pos = new Vector3(xpos, 2.6f, 5f);

        GameObject particle = (GameObject)Instantiate(Effect01, pos, Quaternion.identity);
        Destroy(particle, 0.4f);

        SoundController.GetInstance().PlaySEWithVolume("153", 1f);
    }

}
