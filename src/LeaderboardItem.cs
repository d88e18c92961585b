/*
 * Holds inspector-set references to one leaderboard row's text and image widgets. It has no logic,
 * so whatever fills the row writes these fields directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItem : MonoBehaviour {
    [SerializeField]
    public Text     nameField;
    [SerializeField]
    public Image    countyImage;
    [SerializeField]
    public Image    weaponImage;
    [SerializeField]
    public Text     rankField;
    [SerializeField]
    public Image    onlineImage;
    [SerializeField]
    public Image    bgImage;
    [SerializeField]
    public Image    bgMineImage;
    [SerializeField]
    public Text     placeField;
}
