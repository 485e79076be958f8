/*
 * Shows the player's health, the obelisk progress and head selection, and slides a camera frame in
 * while the obelisk is under attack.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInterface : MonoBehaviour {

    [Header("UI Items Reference")]
    public GameObject[] Head;
    public Image HealthBar;
    public Image ObeliskProgressBar;
    public Image ObeliskProgressMonument;
    public RectTransform ObeliskCamFrame;
    public PlayerAction PlayerSC;
    

    private void Start()
    {
        SelectHead(1);
    }

    /// <summary>
    /// Moves a tenth of the remaining gap per frame, so the speed depends on frame rate: from 500,
    /// the first frame reaches 450.
    /// </summary>
    private void Update()
    {
        if (PlayerSC.ObeliskIsAtacked)
        {
            ObeliskCamFrame.anchoredPosition = new Vector3(Mathf.Lerp(ObeliskCamFrame.anchoredPosition.x, 0, 0.1f), 0);
        }
        else
        {
            ObeliskCamFrame.anchoredPosition = new Vector3(Mathf.Lerp(ObeliskCamFrame.anchoredPosition.x, 500, 0.1f), 0);
        }
    }

    /// <summary>
    /// Dims every head to half alpha, then shows the chosen one fully; Start selects index 1, so
    /// Head needs at least two entries.
    /// </summary>
    public void SelectHead(int index)
    {
        for (int i = 0; i < Head.Length; i++)
        {
            Head[i].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }

        Head[index].GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// fillAmount runs from 0 to 1, so value is a fraction.
    /// </summary>
    public void SetObeliskProgress(float value)
    {
        ObeliskProgressBar.fillAmount = value;
        ObeliskProgressMonument.fillAmount = value;
    }

    public void SetHealth(float value)
    {
        HealthBar.fillAmount = value;
    }
}
