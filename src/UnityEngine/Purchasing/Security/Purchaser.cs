/*
 * Declares an empty Purchaser class in the Unity purchasing security namespace.
 */
namespace UnityEngine.Purchasing.Security
{
	public class Purchaser
    {
    }
}
