// Stand-in for NGUI 2.x's UISprite (NGUI is not here): a widget that would draw an atlas sprite. It keeps
// the widget state (colour, alpha, pivot, enabled) and draws nothing; its size is its localScale.
public class UISprite : UIWidget
{
}
