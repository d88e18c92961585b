/*
 * Finds a slot button's child widgets by fixed names and exposes them through properties that only
 * this class can set. Init must run before any property is read, since each is null until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotButton : MonoBehaviour {
    public Button   btn             { get; private set; }
    public Text     slotName        { get; private set; }
    public Image    slotImage       { get; private set; }
    public Image    weaponImage     { get; private set; }
    public Image    blockBackground { get; private set; }
    public Image    lockImage       { get; private set; }
    public Text     lockText        { get; private set; }

    public void Init () {
        btn = GetComponent<Button>();
        // Find without a path matches a direct child by exact name, so renaming a child makes Find
        // return null and the GetComponent call throw.
        slotName = transform.Find("Text-slot name").GetComponent<Text>();
        slotImage = transform.Find("Image-slot").GetComponent<Image>();
        weaponImage = transform.Find("Image-weapon").GetComponent<Image>();
        blockBackground = transform.Find("Image-lock background").GetComponent<Image>();
        lockImage = transform.Find("Image-lock").GetComponent<Image>();
        lockText = transform.Find("Text-lock text").GetComponent<Text>();
    }
}
