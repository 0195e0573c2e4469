/*
 * Shows a fading full-screen blood overlay whose sprite depends on how much health is missing.
 * SetBloodSplatImage makes the image fully opaque and picks a sprite. LateUpdate then lowers the
 * alpha by Time.deltaTime each frame, so the overlay fades from 1 to 0 in about a second and then
 * deactivates itself. OnDisable resets the alpha to zero. LoadTextures has to run first, because
 * SetBloodSplatImage does nothing while the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BloodSplatEffectOnScreen : MonoBehaviour {

    public Image bloodSplatImage;
    private int _unitHealth;
    private Color _tempColor;
    public List<Sprite> textures = new List<Sprite>();
    int _textureIndex;
    public int totalImagesCount = 4;

    void Awake()
    {
        _tempColor = bloodSplatImage.color;
        _tempColor.a = 0;
        bloodSplatImage.color = _tempColor;
        // Splits 100 health into totalImagesCount + 1 equal bands. With 4 images each band is 100
        // / 5 = 20 health.
        if(totalImagesCount > 0)
        _unitHealth = 100/ (totalImagesCount + 1);
    }

    private void OnDisable()
    {
        _tempColor = bloodSplatImage.color;
        _tempColor.a = 0;
        bloodSplatImage.color = _tempColor;
    }

    void LateUpdate()
    {
        _tempColor = bloodSplatImage.color;
        _tempColor.a -= Time.deltaTime;
        bloodSplatImage.color = _tempColor;

        if (_tempColor.a <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetBloodSplatImage(int currentHealth)
    {
        // Full health shows nothing and leaves the current alpha and sprite as they are.
        if(currentHealth == 100 || textures.Count == 0)
        {
            return;
        }
        _tempColor = bloodSplatImage.color;
        _tempColor.a = 1;
        bloodSplatImage.color = _tempColor;

        // With a band of 20, health 35 gives (100 - 35) / 20 = 3, which is decremented to index 2.
        // Health 90 gives 0 and stays at index 0. Health 0 gives 5, which becomes index 4, the
        // duplicated last sprite.
        _textureIndex = (100 - currentHealth) / _unitHealth;
        if(_textureIndex <= 0)
        {
            _textureIndex = 0;
        }
        else
        {
            _textureIndex--;
        }
        bloodSplatImage.sprite = textures[_textureIndex];
    }

    public void LoadTextures()
    {
        for (int i = 1; i <= totalImagesCount; i++)
        {
            textures.Add(SpriteManager.Instance.LoadSpriteAtPath("Blood" + i));
        }

        if(textures.Count > 0)
        {
            // Repeats the last sprite so that index totalImagesCount, reached at zero health,
            // stays in range.
            textures.Add(textures[textures.Count - 1]);
        }
    }

    public void UnloadTextures()
    {
        bloodSplatImage.sprite = null;
        for (int i = 0; i < textures.Count; i++)
        {
            textures[i] = null;
        }
        // Releases the sprites through the same "Blood" + i paths that LoadTextures loaded them
        // from.
        for(int i = 1; i <= totalImagesCount; i++)
        {
            SpriteManager.Instance.RemoveSprite("Blood" + i);
        }
        textures.Clear();
    }
}
