/*
 * Unity component holding the image objects of a water display; it can destroy its listed images
 * and switch its fixed parts on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaterUI : MonoBehaviour
{
    public List<GameObject> Images;
    public List<GameObject> BackgroundImage;
    public GameObject Border;
    public GameObject FillImage;
    public GameObject RequireImage;
    public GameObject WaterIcon;
    public void ClearAllUI()
    {
        foreach (GameObject inst in BackgroundImage)
        {
            Destroy(inst.gameObject);
        }
        foreach (GameObject inst in Images)
        {
            Destroy(inst.gameObject);
        }
        // Emptying the lists after destroying their objects keeps later calls from touching
        // destroyed objects.
        BackgroundImage.Clear();
        Images.Clear();
    }
        
    public void OnAllUI()
    {
        Border.SetActive(true);
        FillImage.SetActive(true);
        RequireImage.SetActive(true);
        WaterIcon.SetActive(true);
    }
}
