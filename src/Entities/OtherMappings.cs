/*
 * Holds the mapping choices for payroll settings that have no one-to-one source code, one string
 * property per target item, grouped by category for a property grid. Each property names a target
 * list through its Source attribute and is edited with OtherMappingsConverter, and most carry a
 * DefaultValue that combines a code and a description. The constructor calls SetDefaults, which
 * copies each DefaultValue attribute into its property by reflection. A new instance therefore
 * starts with those entries, while the three dimension properties, which have no default, start
 * null.
 */
using Ixriren.HumanResources.GotoPayroll.Converters;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
  public class OtherMappings
  {
    /// <summary>
    /// Hidden from the grid; it has no DefaultValue, so SetDefaults leaves it null.
    /// </summary>
    [Browsable(false)]
    public OtherMappings Source { get; set; }

    /// <summary>
    /// Defaults are applied here, so any code that builds the object through this constructor and
    /// then assigns stored values ends up with the stored values over the defaults.
    /// </summary>
    public OtherMappings()
    {
      SetDefaults();
    }

    /// <summary>
    /// Being public, it can also be called after construction to restore the defaults; it
    /// overwrites every property that has a DefaultValue attribute and leaves the rest unchanged,
    /// including Source and the dimensions.
    /// </summary>
    public void SetDefaults()
    {
      this.GetType().GetProperties().ToList().ForEach(p =>
      {
        // The pattern match skips properties without the attribute, and the attribute's value is
        // assigned exactly as declared.
        if (p.GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault() is DefaultValueAttribute attribute)
        {
          p.SetValue(this, attribute.Value);
        }
      });
    }

    /// <summary>
    /// Like the other defaults, this value is display text holding a code and a description;
    /// Parameters passes several of these properties through GetKey to use only the code.
    /// </summary>
    [Description("Usado para criar uma etapa quando o contrato não tem plano contratual definido ou quando uma etapa não tem o tipo de contrato definido.")]
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/contractTypes")]
    [DisplayName("Tipo de Contrato")]
    [Category("Contrato")]
    [DefaultValue("03 - Permanente")]
    public string ContractType { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/hiringReasons")]
    [DisplayName("Motivo de Admissão")]
    [Category("Contrato")]
    [DefaultValue("MA011 - Outro/Não especificado")]
    public string HiringReason { get; set; }

    #region Remunerações

    /// <summary>
    /// All earnings properties share one Source list, so each picks from the same target options
    /// but starts with a different default.
    /// </summary>
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Vencimento")]
    [Category("Remunerações")]
    [DefaultValue("RS001 - Vencimento")]
    public string Vencimento { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Diuturnidades")]
    [Category("Remunerações")]
    [DefaultValue("RS004 - Diuturnidades")]
    public string Diuturnidades { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Abono para Falhas")]
    [Category("Remunerações")]
    [DefaultValue("RS015 - Abono para Falhas")]
    public string AbonoFalhas { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Subsidio de Férias")]
    [Category("Remunerações")]
    [DefaultValue("RS030 - Subsídio de Férias")]
    public string SubFerias { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Subsidio de Natal")]
    [Category("Remunerações")]
    [DefaultValue("RS031 - Subsídio de Natal")]
    public string SubNatal { get; set; }

    #endregion

    #region Subsídios Dias Processados
    //Remunerações Subsídios Alimentação
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Sub. Alim. Dias Processados")]
    [Category("Remunerações Subsídio de Alimentação")]
    [DefaultValue("RS011 - Subsídio Alimentação em dias")]
    public string SubAlDiasProc { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Sub. Alim. Valor Fixo")]
    [Category("Remunerações Subsídio de Alimentação")]
    [DefaultValue("RS012 - Subsídio Alimentação - Valor Fixo")]
    public string SubAlValorFixo { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Sub. Alim. Espécie")]
    [Category("Remunerações Subsídio de Alimentação")]
    [DefaultValue("RS013 - Subsídio Alimentação - Espécie")]
    public string SubAlEspecie { get; set; }

    //Remunerações Subsídios de Turno
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Sub. Turno")]
    [Category("Remunerações Subsídio de Turno")]
    [DefaultValue("RS005 - Subsídio de Turno")]
    public string SubTurno { get; set; }

    #endregion

    #region Remunerações Final de Contrato
    /// <summary>
    /// End-of-contract earnings also use payrollCore/earnings; PropSubNatal has the same display
    /// name as SubNatal but is in another category, so the grid tells them apart by category.
    /// </summary>
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Mês de Férias do Ano")]
    [Category("Remunerações de Fim de Contrato")]
    [DefaultValue("RS035 - Proporcionais de Férias")]
    public string MesFeriasAno { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Subsidio de Férias do Ano")]
    [Category("Remunerações de Fim de Contrato")]
    [DefaultValue("RS032 - Proporcionais Subsídio de Férias")]
    public string SubFeriasAno { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Subsidio de Natal")]
    [Category("Remunerações de Fim de Contrato")]
    [DefaultValue("RS033 - Proporcionais Subsídio de Natal")]
    public string PropSubNatal { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/earnings")]
    [DisplayName("Férias Não Gozadas")]
    [Category("Remunerações de Fim de Contrato")]
    [DefaultValue("RS034 - Férias não gozadas (fim de contrato)")]
    public string FeriasNaoGozadas { get; set; }
    #endregion

    #region Tipo de Conta de Benefício
    /// <summary>
    /// Read through Parameters.VacationsAccountType, which passes the value to GetKey.
    /// </summary>
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/benefitAccountTypes")]
    [DisplayName("Férias")]
    [Category("Tipos de Conta de Benefício")]
    [DefaultValue("CS001 - Férias")]
    public string VacationsAccountType { get; set; }
    #endregion

    #region Formas de Pagamento
    /// <summary>
    /// Payment methods use a different Source path from the payroll items; Parameters exposes each
    /// one through GetKey as Numerario, Cheque and Transferencia.
    /// </summary>
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source(@"financialcore/paymentmethods")]
    [DisplayName("Numerário")]
    [Category("Formas de Pagamento")]
    [DefaultValue("NUM - Numerário")]
    public string Numerario { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source(@"financialcore/paymentmethods")]
    [DisplayName("Cheque")]
    [Category("Formas de Pagamento")]
    [DefaultValue("CHQ - Cheque")]
    public string Cheque { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source(@"financialcore/paymentmethods")]
    [DisplayName("Transferência")]
    [Category("Formas de Pagamento")]
    [DefaultValue("SAL - Pagamento de Salários")]
    public string Transferencia { get; set; }
    #endregion

    #region Regimes Especiais de IRS
    /// <summary>
    /// Each IRS regime property is read through the Parameters property of the same name, which
    /// passes it to GetKey.
    /// </summary>
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("Não Residente")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS001 - IRS")]
    public string IrsNaoResidente { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("Não Residente Exclusividade")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS002 - IRS Não Residentes")]
    public string IrsNaoResidenteExclusivo { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("Ex-residente")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS902 - IRS Ex-residente")]
    public string IrsExResidente { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("IRS Jovem")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS901 - IRS Jovem")]
    public string IrsJovem { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("IRS Jovem (OE 2022)")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS903 - IRS Jovem regime 2022")]
    public string IrsJovem2022 { get; set; }

    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("payrollCore/deductions")]
    [DisplayName("IRS Jovem (OE 2023)")]
    [Category("Regimes Especiais de IRS")]
    [DefaultValue("DS904 - IRS Jovem regime 2023")]
    public string IrsJovem2023 { get; set; }

    #endregion

    #region Dimensões
    /// <summary>
    /// Dimensions have no DefaultValue, so they stay null until chosen; Parameters turns an empty
    /// one into an always-false filter.
    /// </summary>
    [ReadOnly(false)]
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("businesscore/dimensions")]
    [DisplayName("Centro de Custo")]
    [Category("Dimensões")]
    public string CentroCusto { get; set; }

    [ReadOnly(false)]
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("businesscore/dimensions")]
    [DisplayName("Plano Funcional")]
    [Category("Dimensões")]
    public string PlanoFuncional { get; set; }

    [ReadOnly(false)]
    [TypeConverter(typeof(OtherMappingsConverter))]
    [Source("businesscore/dimensions")]
    [DisplayName("Analítica")]
    [Category("Dimensões")]
    public string Analitica { get; set; }
    #endregion

  }
}
