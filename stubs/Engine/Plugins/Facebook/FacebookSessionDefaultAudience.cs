// Stand-in for the Prime31 Facebook plugin's FacebookSessionDefaultAudience (who sees what the game posts),
// with the values FCFacebookManager maps its own audience to.
public enum FacebookSessionDefaultAudience
{
	NONE,
	OnlyMe,
	Friends,
	Everyone
}
