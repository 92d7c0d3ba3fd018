/*
 * Copies the progress field onto the slider every frame, so SetProgress only stores a value and
 * the bar catches up on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderPanel : MonoBehaviour
{
    public Slider loadingSlider;
    public Text loaderTxt;
    public float progress;

    // Update is called once per frame
    void Update()
    {
        loadingSlider.value = progress;
    }
    public void SetLoadingTxt(string text)
    {
        loaderTxt.text = text;
    }
    public void SetProgress(float progress)
    {
        this.progress = progress;
    }
}
