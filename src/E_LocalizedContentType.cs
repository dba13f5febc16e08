/// <summary>
/// Whether a piece of localized content is a Texture or a Sprite.
/// </summary>
public enum E_LocalizedContentType
{
    Texture,
    Sprite
}
