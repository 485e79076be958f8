/*
 * Fades the image in by 0.01 alpha per frame, holds it for 2 seconds, fades it out the same way,
 * then loads the "Intro" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class KillerWhaleLogo : MonoBehaviour {

	IEnumerator Start ()
    {
        while(GetComponent<Image>().color.a < 1)
        {
            GetComponent<Image>().color += new Color(0, 0, 0, 0.01f);
            yield return null;
        }
        yield return new WaitForSeconds(2);
        while (GetComponent<Image>().color.a > 0)
        {
            GetComponent<Image>().color -= new Color(0, 0, 0, 0.01f);
            yield return null;
        }
        SceneManager.LoadScene("Intro");
	}


}
