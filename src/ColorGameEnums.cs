/*
 * Defines the game's colors and a serializable pairing of each color with its material and cursor
 * sprite.
 */
using UnityEngine;

/* COLOR */
public enum ColorType
{
    blue,
    yellow,
    red,
    orange,
    green
};

[System.Serializable]
public struct GameColor
{
    public ColorType colorType; // Type
    public Material material; // Material
    public Sprite cursorSprite; // Cursor Sprite
}
