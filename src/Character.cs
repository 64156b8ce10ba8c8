/*
 * Builds a layered character portrait from body, face and hair prefabs, hanging the face on the
 * body's joint and the hair on the face's joint. The data Setup finds the prefabs in the asset
 * list and passes them to the prefab Setup. That Setup swaps only the changed parts, fades
 * replaced ones out through RemoveItem, then gives every Image the chosen effect material.
 */
using TelreTro;
using Book;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Character : Base
{
    public CharacterItem body;
    public CharacterItem face;
    public CharacterItem hair;

    public void Clear()
    {
        // Destroying the body also removes the face and hair, since Setup parents them under it.
        if (body)
            Destroy(body.gameObject);
        body = null;
        face = null;
        hair = null;
    }

    public Character Setup(CharacterData data, bool fullLength = false)
    {
        // A missing asset set or a missing part returns the character unchanged.
        var assetData = AssetData.all.Find(x => x.id == data.assetId);
        if (assetData == null)
            return this;
        AssetItem _body = null;
        // fullLength picks type "fullLength" instead of "body" under the same body id.
        if (fullLength)
            _body = assetData.prefabs.Find(x => x.id == data.body && x.type == "fullLength");
        else
            _body = assetData.prefabs.Find(x => x.id == data.body && x.type == "body");

        var _face = assetData.prefabs.Find(x => x.id == data.face && x.type == "face");
        var _hair = assetData.prefabs.Find(x => x.id == data.hair && x.type == "hair");

        if (_body == null || _face == null || _hair == null)
            return this;

        return Setup(_body, _face, _hair, data.mtrl);
    }

    /// <summary>
    /// Only the highest changed part is rebuilt: a new body rebuilds all three, a new face rebuilds
    /// face and hair, a new hair rebuilds hair; with no parts yet, or nothing changed, the last
    /// branch builds all three, in place of any old ones.
    /// </summary>
    public Character Setup(AssetItem bodyPrefab, AssetItem facePrefab, AssetItem hairPrefab, int effectId)
    {
        if (body && body.id != bodyPrefab.id)
        {
            Destroy(body.gameObject);
            body = bodyPrefab.Clone<CharacterItem>();
            face = facePrefab.Clone<CharacterItem>();
            hair = hairPrefab.Clone<CharacterItem>();
            if (body) body.transform.SetParent(transform, false);
            if (face && body) face.transform.SetParent(body.joint, false);
            if (hair && face) hair.transform.SetParent(face.joint, false);
            body.transform.SetAsFirstSibling();
        }
        else if (face && face.id != facePrefab.id)
        {
            var oldFace = face.transform;
            face = facePrefab.Clone<CharacterItem>();
            hair = hairPrefab.Clone<CharacterItem>();
            if (face && body) face.transform.SetParent(body.joint, false);
            if (hair && face) hair.transform.SetParent(face.joint, false);
            face.transform.SetAsFirstSibling();
            // The old face is moved under the new face as its first child, and its own children
            // are cleared before it fades out.
            oldFace.SetParent(face.transform);
            oldFace.SetAsFirstSibling();
            oldFace.RemoveChildren();
            StartCoroutine(RemoveItem(oldFace.gameObject));
        }
        else if (hair && hair.id != hairPrefab.id)
        {
            StartCoroutine(RemoveItem(hair.gameObject));
            hair = hairPrefab.Clone<CharacterItem>();
            if (hair && face) hair.transform.SetParent(face.joint, false);
            // Set first so the fading old hair, now a later sibling, draws over it until it is
            // gone.
            hair.transform.SetAsFirstSibling();
        }
        else
        {
            // Also reached when nothing changed, so an unchanged call still rebuilds all three
            // parts.
            Clear();
            body = bodyPrefab.Clone<CharacterItem>();
            face = facePrefab.Clone<CharacterItem>();
            hair = hairPrefab.Clone<CharacterItem>();
            if (body) body.transform.SetParent(transform, false);
            if (face && body) face.transform.SetParent(body.joint, false);
            if (hair && face) hair.transform.SetParent(face.joint, false);
            body.transform.SetAsFirstSibling();
        }

        // An id at or past the end of characterEffects falls back to 0: with 3 materials, id 3
        // becomes 0.
        if (effectId >= gameManager.defaults.characterEffects.Length)
            effectId = 0;
        var images = transform.GetComponentsInChildren<Image>(true);
        foreach(var image in images)
        {
            image.material = gameManager.defaults.characterEffects[effectId];
        }

        return this;
    }

    private IEnumerator RemoveItem(GameObject item)
    {
        // The fading item stops taking clicks at once. Alpha falls 3 per second, so from 1 it is
        // gone in about a third of a second, and Clamp01 lands it exactly on 0 so the loop ends.
        var image = item.GetComponent<Image>();
        image.raycastTarget = false;
        var color = image.color;
        var waitForNextFrame = new WaitForEndOfFrame();
        while (color.a > 0)
        {
            yield return waitForNextFrame;
            color.a = Mathf.Clamp01(color.a - Time.deltaTime * 3);
            image.color = color;
        }
        Destroy(item);
    }

}
