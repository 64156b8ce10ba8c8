using UnityEngine;
using UnityEngine.UI;
using TelreTro;
using Book;

/// <summary>
/// Visual data to display rewarded parameter
/// </summary>
public class ParameterReward : Base
{
    #region VARIABLES
    public Image image;         // Parameter icon 
    public Text countLabel;     // Parameter value label
    public CanvasGroup alpha;   // Opacity
    private Vector2 position;   // Current position
    #endregion

    #region SETUP
    /// <summary>
    /// Setup data to display
    /// </summary>
    /// <param name="icon">Param icon</param>
    /// <param name="value">Amount of param</param>
    /// <returns>Current instance</returns>
    public ParameterReward Setup(int icon, int value)
    {
        // Setup icon
        AssetItem iconAsset = BookUtility.GetAssetItem(icon, AssetTypes.Icon);
        // A missing icon asset leaves the sprite null.
        image.sprite = iconAsset != null ? iconAsset.preview : null;
        // Setup text
        string chr = value > 0 ? "+" : string.Empty;
        countLabel.SetText(chr + value, false, true);
        return this;
    }
    #endregion

    #region VIEW
    /// <summary>
    /// Destroy on finish, get the start position
    /// </summary>
    void Start()
    {
        // Caches the start position so Update can move it upward from there.
        position = rectTransform.anchoredPosition; 
        // Removes itself after five seconds whether or not it has finished fading.
        Destroy(gameObject, 5);
    }
    /// <summary>
    /// Update opacity and motion
    /// </summary>
    void Update()
    {
        // Rises 40 units per second.
        position += Vector2.up * Time.deltaTime * 40;
        rectTransform.anchoredPosition = position;
        // Loses 0.3 alpha per second, so from full opacity it fades out in about 3.3 seconds.
        alpha.alpha = Mathf.Clamp01(alpha.alpha - (Time.deltaTime * 0.3f));
    }
    #endregion
}
