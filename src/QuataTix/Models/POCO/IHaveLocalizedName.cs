/*
 * Lets types expose a read-only Name through one shared contract.
 */
namespace QuataTix.Models.POCO
{
    public interface IHaveLocalizedName
    {
        string Name { get; }
    }
}
