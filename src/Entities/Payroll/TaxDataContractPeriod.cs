/*
 * Presents one contract's tax data as a selectable, bindable row. Apart from selection, the import
 * flag and the fallback key, each value is read live from the linked Contract. The row therefore
 * stores no tax data of its own. Linking a contract subscribes to its PropertyChanged, so with
 * AutoSelectDependencies on the contract's selection flows down to the row and key changes are
 * announced again. Selecting the row can in turn select the contract.
 */
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [Description("Dados Fiscais")]
    public class TaxDataContractPeriod : INotifyPropertyChanged, ISelectable
    {
        private Contract _contract;
        private PropertyChangedEventHandler _contractChanged;
        private string _innerContractKey;
        private bool _imported;
        private bool _selecionado = true;
        /// <summary>
        /// Leaves Contract null, so a contract must be linked before any tax field is read.
        /// </summary>
        public TaxDataContractPeriod() { }

        public TaxDataContractPeriod(Contract contract) 
        {
            // Goes through the Contract setter, so the change handler is subscribed just as it
            // would be for a later assignment.
            Contract = contract;
        }

        [DisplayName("Selecionado"), Category("Geral"), JsonIgnore]
        public bool Selected
        {
            get { return _selecionado; }
            set
            {
                // The guard ends the loop when the contract's handler writes the same selection
                // back here.
                if (_selecionado != value)
                {
                    _selecionado = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));

                    // Only selecting cascades upward; clearing the row never clears the contract.
                    if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null && !Contract.Selected) { Contract.Selected = true; }
                }
            }
        }

        [JsonIgnore, Browsable(false), XmlIgnore]
        public Contract Contract
        {
            get { return _contract; }
            set
            {
                // The previous contract's handler is removed first, and null detaches the row.
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {

                    // Clearing the contract clears this row when AutoSelectDependencies is on.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == "Selected") { Selected = value.Selected; }
                    // Only the key change is relayed; changes to the contract's tax values raise
                    // no event on this row.
                    if (e.PropertyName == "ContractKey") { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey")); }
                };
            }
        }


        [DisplayName("Contrato"), Category("Geral"), JsonProperty("contract"), Key]
        public string ContractKey { get { return InnerContractKey; } }

        [JsonIgnore, Browsable(false)]
        public string InnerContractKey
        {
            // A linked contract's key takes precedence; the stored key is used only while Contract
            // is null.
            get { return Contract?.ContractKey ?? _innerContractKey; }
            set { _innerContractKey = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey")); }
        }

        /// <summary>
        /// Each tax getter dereferences Contract directly, so reading any of them with no contract
        /// linked throws NullReferenceException.
        /// </summary>
        [DisplayName("Período Inicial"), Category("Dados Fiscais")]
        public DateTime PeriodStart { get { return Contract.PeriodStart; } }

        [DisplayName("Período Final"), Category("Dados Fiscais")]
        public DateTime? PeriodEnd { get { return Contract.PeriodEnd; } }

        [DisplayName("Domicílio Fiscal"), Category("Dados Fiscais")]
        public TaxResidenceEnumeration TaxResidence { get { return Contract.TaxResidence; } }

        /// <summary>
        /// The 20-character limit is checked against the contract's value, because this property
        /// has no setter.
        /// </summary>
        [DisplayName("Cód. Serviço de Finanças"), MaxLength(20, ErrorMessage = "O Código de Serviço de Finanças deverá ter no máximo de 20 caracteres.")]
        [Category("Dados Fiscais")]
        public string TaxJurisdictionService { get { return Contract.TaxJurisdictionService; } }

        [DisplayName("Tipo de Rendimento"), Category("Dados Fiscais")]
        public EarningTypeEnumeration EarningType { get { return Contract.EarningType; } }

        [DisplayName("Estado Fiscal"), Category("Dados Fiscais")]
        public FiscalStateEnumeration FiscalState { get { return Contract.FiscalState; } }

        /// <summary>
        /// The counts come through as bytes, so each lies between 0 and 255.
        /// </summary>
        [DisplayName("Titulares de Rendimento"), Category("Dados Fiscais")]
        public byte EarningHolders { get { return Contract.EarningHolders; } }

        [DisplayName("Nº Dependentes"), Category("Dados Fiscais")]
        public byte Dependants { get { return Contract.Dependants; } }

        [DisplayName("Dependentes c/ Deficiência >= 60%"), Category("Dados Fiscais")]
        public byte DisabilityDegreeDependents { get { return Contract.DisabilityDegreeDependents; } }

        [DisplayName("Taxa Fixa"), Category("Dados Fiscais")]
        public byte FixedTax { get { return Contract.FixedTax; } }

        [DisplayName("Deficiência >= 60%"), Category("Dados Fiscais")]
        public bool DisabilityDegreeHolder { get { return Contract.DisabilityDegreeHolder; } }

        [DisplayName("Segundo Tit. c/maioria Rendimentos Eng."), Category("Dados Fiscais")]
        public bool SecondHolderMajorEarning { get { return Contract.SecondHolderMajorEarning; } }

        [DisplayName("Segundo Titular Deficiente >= 60%"), Category("Dados Fiscais")]
        public bool SecondHolderDisabilityDegree { get { return Contract.SecondHolderDisabilityDegree; } }

        [ReadOnly(true), JsonIgnore, Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)"), DisplayName("Integrado"), Category("Geral"), XmlIgnore]
        public bool Imported
        {
            get { return _imported; }
            set
            {
                // Raises Imported only when the flag actually flips.
                if (_imported != value)
                {
                    _imported = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imported"));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
