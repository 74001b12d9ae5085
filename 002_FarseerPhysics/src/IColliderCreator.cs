// Marks behaviours that create colliders of level geometry.
public interface IColliderCreator
{
}
