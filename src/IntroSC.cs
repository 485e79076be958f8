/*
 * Shows an image for 35 seconds, fades its alpha by 0.01 per frame, then loads the "default"
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroSC : MonoBehaviour {

	IEnumerator Start ()
    {
        yield return new WaitForSeconds(35);
        while(GetComponent<Image>().color.a > 0)
        {
            GetComponent<Image>().color -= new Color(0, 0, 0, 0.01f);
            yield return null;
        }
        SceneManager.LoadScene("default");
	}


}
