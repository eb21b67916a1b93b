/*
 * Marks vacation absences as their own type: a subclass of AbsenceResource that adds only the
 * "Férias" description.
 */
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;

using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [Description("Férias")]
    public class VacationResource : AbsenceResource
    {   
        public VacationResource() { }
    }
}
