/*
 * An item whose selection flag can be both read and set.
 */
namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public interface ISelectable
    {
        bool Selected { get; set; }
    }
}
