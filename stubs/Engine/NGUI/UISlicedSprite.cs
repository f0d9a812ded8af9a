// Stand-in for NGUI 2.x's UISlicedSprite (NGUI is not here): a nine-sliced sprite, the game's panel and row
// backgrounds. The layout code sizes it through its localScale; it keeps state and draws nothing.
public class UISlicedSprite : UISprite
{
}
