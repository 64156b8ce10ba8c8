/*
 * Shows the gem and key balances counting from their pre-purchase values to the new ones. Setup
 * seeds each BlenderValue with the old count and sets the new count as its value. Update advances
 * both every frame and redraws a label whenever its blender's Update returns true.
 */
using UnityEngine;
using TelreTro;

public class Popup_Purchased : GameState
{
    public LocalText gemLabel;
    public LocalText keyLabel;

    /// <summary>
    /// These hold the integer drawn last frame and start at 0. A change in the drawn number is what
    /// triggers the pulse effect.
    /// </summary>
    int lastGem;
    int lastKey;

    BlenderValue gemBlender = new BlenderValue() { speed = 1 };
    BlenderValue keyBlender = new BlenderValue() { speed = 1 };

    public Popup_Purchased Setup(int lastGems, int newGems, int lastKeys, int newKeys)
    {
        gemBlender.Setup(lastGems);
        gemBlender.value = newGems;

        keyBlender.Setup(lastKeys);
        keyBlender.value = newKeys;

        // The labels are drawn immediately, so the first frame does not show prefab text.
        gemLabel.SetText(gemBlender.current.ToInt().ToString());
        keyLabel.SetText(keyBlender.current.ToInt().ToString());

        return this;
    }

    void Update()
    {
        if (gemBlender.Update(Time.deltaTime))
        {
            var val = gemBlender.current.ToInt();
            // While the drawn number changes, the label scale jumps to a random value in 0.8–1.2.
            // The first frame in which it stays the same resets the scale to 1.
            if (val != lastGem)
                gemLabel.rectTransform.localScale = Random.Range(0.8f, 1.2f) * Vector3.one;
            else
                gemLabel.rectTransform.localScale = Vector3.one;

            lastGem = val;
            gemLabel.SetText(val.ToString());
        }

        if (keyBlender.Update(Time.deltaTime))
        {
            var val = keyBlender.current.ToInt();
            if (val != lastKey)
                keyLabel.rectTransform.localScale = Random.Range(0.8f, 1.2f) * Vector3.one;
            else
                keyLabel.rectTransform.localScale = Vector3.one;

            lastKey = val;
            keyLabel.SetText(val.ToString());
        }
    }
}
