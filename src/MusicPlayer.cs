using System.Collections.Generic;
using UnityEngine;
using TelreTro;

/// <summary>
/// Play background music
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// Music fade time
    /// </summary>
    public float fadeSpeed = 1;
    /// <summary>
    /// Loaded music items list
    /// </summary>
    private List<AudioSource> items = new List<AudioSource>(5);
    /// <summary>
    /// Current music
    /// </summary>
    private AudioSource currentAudio;
    /// <summary>
    /// Current music id will set at MusicLibrery by this id
    /// </summary>
    private int currAssetId;
    #endregion

    #region PLAY
    /// <summary>
    /// Play a music from MusicLibrery by asset id
    /// </summary>
    /// <param name="data">Music data</param>
    public void Play(MusicData data)
    {
        // A null entry means no music for this dialog; the current track keeps playing.
        if (data == null) return; // No music
        Play(data.assetId);
        // Seting volume
        if (currentAudio != null)
            currentAudio.volume = Mathf.Clamp01(data.volume / 5f);
    }
    /// <summary>
    /// Play a music form MusicLibrery
    /// </summary>
    /// <param name="assetId">MusicLibrery asset id</param>
    public void Play(int assetId)
    {
        // Zero is treated as no music, and asking for the current id again does not restart or
        // duplicate the track.
        if (assetId == currAssetId || assetId == 0) return; // Already playing
        currAssetId = assetId;
        // Creating sound narrator music
        AssetItem asset = BookUtility.GetAssetItem(assetId, AssetTypes.Music);
        if (asset != null)
        {
            // Each track is a fresh clone; the older clones stay in items and fade out in Update.
            AssetItem audioGameObject = asset.Clone<AssetItem>();
            AudioSource audio = audioGameObject.GetComponent<AudioSource>();
            if (audio != null)
            {
                currentAudio = audio;
                // Seting audio attribute
                audio.loop = true;
                // Stay on the list to change volume
                items.Add(audio);
            }
        }
    }
    #endregion

    #region VIEW
    /// <summary>
    /// Update music volume to fade move from the list
    /// </summary>
    private void Update()
    {
        // Update audio volumes
        for (int index = 0; index < items.Count - 1; index++)
        {
            // The loop stops one before the end, so the newest track is never faded and stays at
            // full volume.
            float volume = items[index].volume;
            volume -= fadeSpeed * Time.deltaTime;
            // With fadeSpeed 1 a track at volume 1 reaches zero in about one second and is then
            // destroyed.
            if (volume <= 0)
            {
                Destroy(items[index].gameObject);
                // Steps the index back so the item that shifted into this slot is not skipped.
                items.RemoveAt(index--);
            }
            else items[index].volume = volume;
        }
    }
    /// <summary>
    /// Remove all music
    /// </summary>
    private void OnDestroy()
    {
        // Destroys the clones along with the player, so no track keeps playing after the view
        // closes.
        foreach (AudioSource i in items)
            if (i != null && i.gameObject != null)
                Destroy(i.gameObject);
    }
    #endregion
}
