using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
	/// <summary>
	/// Plain data read from the payroll service, with no change notification and no selection flag.
	/// </summary>
	public class WorkLocationResource
	{        

		 
		#region Propriedades 

		/// <summary>
		/// Local de Trabalho
		/// </summary>
		[JsonProperty("workLocationKey")]
		public virtual string WorkLocationKey { get; set; }

		/// <summary>
		/// Nome
		/// </summary>
		[JsonProperty("name")]
		public virtual string Name { get; set; }

		/// <summary>
		/// É Sede
		/// </summary>
		[JsonProperty("isHeadQuarter")]
		public virtual bool IsHeadQuarter { get; set; }
		#endregion
	}
}
