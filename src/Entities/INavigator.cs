/*
 * For any object that moves forward with GoNext and back with GoBack.
 */
namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public interface INavigator
    {
        void GoNext();
        void GoBack();
    }
}
