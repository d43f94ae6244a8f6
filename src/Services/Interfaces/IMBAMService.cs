/*
 * Supplies the product's short and long display names.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface IMBAMService
    {
        string ShortProductName { get; }

        string LongProductName { get; }
    }
}
