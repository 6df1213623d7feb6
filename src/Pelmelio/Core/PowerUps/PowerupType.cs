/// <summary>
/// The power-ups and pre-level boosters; the names match the power-up ids and the tweak keys.
/// </summary>
public enum PowerupType
{
    Hammer,
    ExtraRockets,
    ExtraBombs,
    ExtraColorBombs,
}
