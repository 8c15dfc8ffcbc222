// Something the Escape key can cancel (see Escapable).
public interface EscapableAction
{
	void Escaped();
}
