/*
 * Holds one contract's dimension allocation as a bindable, JSON-mapped record. Company, employee
 * and contract key are read through the linked Contract. PropertyChanged is raised so that views
 * refresh. When AutoSelectDependencies is on, selection is tied to the contract's: selecting this
 * record selects the contract, and the contract's own Selected changes are copied back through a
 * handler attached in the Contract setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [Description("Dimensões do Contrato")]
    public class ContractDimensionResource : INotifyPropertyChanged, ISelectable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as true, and notifies only on a real change. Only selecting propagates upward;
        /// clearing the flag leaves the contract selected.
        /// </summary>
        [DisplayName("Selecionado")]
        [Category("Geral")]
        [JsonIgnore]
        public bool Selected
        {
            get { return _selecionado; }
            set
            {
                if (_selecionado != value)
                {
                    _selecionado = value;
                    RaisePropertyChanged("Selected");

                    if (AppConfiguration.Environment.AutoSelectDependencies && value 
                         && Contract !=null && !Contract.Selected)
                    {
                        Contract.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Derived from the contract, so it is null while no contract is linked. It is hidden from
        /// property grids.
        /// </summary>
        [JsonProperty("company")]

        [DisplayName("Empresa")]
        [Category("Geral")]
        [Browsable(false)]
        public string Company => Contract?.Company;

        [Browsable(false)]
        public string ContractDimensionKey
        {
            get { return _contractDimensionKey; }
            set
            {
                _contractDimensionKey = value;
                RaisePropertyChanged("ContractDimensionKey");
            }
        }

        /// <summary>
        /// Resolves to the contract's key, or to the stored inner key while the contract's key is
        /// null. Its change notice is raised by the InnerContractKey setter, the Contract setter
        /// and the contract's own ContractKey change.
        /// </summary>
        [JsonProperty("contract")]

        [DisplayName("Contrato")]
        [Key]
        [Category("Geral")]
        public string ContractKey => InnerContractKey;

        [JsonProperty("employee")]

        [DisplayName("Colaborador")]
        [Key]
        [Category("Geral")]
        public string EmployeeKey => (Contract?.EmployeeKey);

        [JsonProperty("contractDimensionKeySegments")]
        public IList<String> ContractDimensionKeySegments { get; set; }

        /// <summary>
        /// Usado na primavera. Quando a propriedade Contract.ContractKey ainda é null
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey { get { return Contract?.ContractKey ?? _innerContractKey; } set { _innerContractKey = value; RaisePropertyChanged("ContractKey"); } }

        [JsonProperty("dimensionAllocationJson")]
        public string DimensionAllocationJson { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerDimensionAllocationJson { get; set; }

        [JsonProperty("periodStart")]
        public Nullable<DateTime> PeriodStart { get; set; }

        private bool _imported;
        private Contract _contract;
        /// <summary>
        /// Holds the handler attached to the current contract, so that the exact delegate can be
        /// unsubscribed when the contract is replaced.
        /// </summary>
        private PropertyChangedEventHandler _contractChanged;
        private string _innerContractKey;
        private string _contractDimensionKey;
        private bool _selecionado = true;

        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Contract Contract
        {
            get { return _contract; }
            set
            {
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                RaisePropertyChanged("ContractKey");
                // The previous contract's handler was removed above; a null value detaches.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == "Selected")
                    {
                        // value is the contract captured when this handler was attached, which is
                        // the one raising the event. Both true and false are copied. The Selected
                        // setter acts only on change, so writing back to the contract ends the
                        // cycle.
                        this.Selected = value.Selected;
                    }

                    if (e.PropertyName == "ContractKey")
                    {
                        RaisePropertyChanged("ContractKey");
                    }
                };
            }
        }

        /// <summary>
        /// Plain storage with no change notification, excluded from JSON, XML and property grids.
        /// </summary>
        private Employee _employee;
        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Employee Employee { get => _employee; set => _employee = value; }

        [DisplayName("Integrado")]
        [ReadOnly(true)]
        [Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
        [Category("Geral")]
        [JsonIgnore]
        [XmlIgnore]
        public bool Imported
        {
            get
            {
                return this._imported;
            }

            set
            {
                if (this._imported != value)
                {
                    this._imported = value;
                    RaisePropertyChanged("Imported");
                }
            }
        }

        private void RaisePropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
