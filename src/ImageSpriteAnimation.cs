/*
 * Cycles a UI Image through the sprite array, moving to the next sprite whenever accumulated frame
 * time reaches 1/fps seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSpriteAnimation : MonoBehaviour
{
    [SerializeField] private Sprite[] maskSprites;
    [SerializeField] private Image image; //Сurrent image
    [SerializeField] private float fps; //frequency of image change

    private int imageCounter = 0;

    private float delay, //image change delay
                  delayCounter = 0;

    private void Awake() { delay = 1f / fps; }

    private void Update()
    {
        delayCounter += Time.deltaTime;
        if (delayCounter >= delay)
        {
            delayCounter = 0;
            // Modulo wraps the ever-growing counter back into the array, so with 3 sprites a
            // counter of 4 shows sprite 1.
            image.sprite = maskSprites[imageCounter++ % maskSprites.Length];
        }
    }
}
