// Any attribute the interaction system hands out (callers cast to SharedVariable).
public interface IAttribute
{
}
