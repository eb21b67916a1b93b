using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a DimensionSets.
    /// </summary>
    [Description("Dimensões")]
    public class DimensionSetData : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Parent contract; ContractKey reads through it, and falls back to the stored key while
        /// it is not set.
        /// </summary>
        Contract _contract;
        PropertyChangedEventHandler _contractChanged;
        bool _imported;
        string _innerContractKey;
        /// <summary>
        /// Records start selected, so a new record is transferred unless the user clears it.
        /// </summary>
        bool _selecionado = true;

        /// <summary>
        /// Seleciona/Desseleciona o registo para efeitos de interação com o framework.
        /// </summary>
        [DisplayName("Selecionado")]
        [Category("Geral")]
        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return _selecionado;
            }
            set
            {
                // Only a real change raises the event and cascades, which stops the contract and
                // this record from re-triggering each other forever.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    // Raised before the cascade so bound views update even if selecting the
                    // contract fails.
                    RaisePropertyChanged("Selected");

                    //Selecionar o registo que é dependente dele se o Environment.AutoSelectDependencies estiver ativo
                    if (AppConfiguration.Environment.AutoSelectDependencies) if (value && Contract != null) if (!Contract.Selected) Contract.Selected = true;
                }
            }
        }

        /// <summary>
        /// Evento para interação com o framework.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Retorna o contrato do objecto que tem objecto de valores.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Contract Contract
        {
            get
            {
                return _contract;
            }

            set
            {
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                // ContractKey has no setter and is derived from the contract, so the change is
                // announced under that name.
                RaisePropertyChanged("ContractKey");

                // The previous contract's handler was removed above; a null value detaches.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = delegate (object sender, PropertyChangedEventArgs e)
                {
                    if (AppConfiguration.Environment.AutoSelectDependencies)
                    {
                        // Follows the contract both ways: deselecting the contract deselects this
                        // record too, but only while AutoSelectDependencies is on.
                        if (e.PropertyName == "Selected") Selected = value.Selected;
                    }

                    // Relays the contract's key change so grids showing this record refresh their
                    // Contrato column.
                    if (e.PropertyName == "ContractKey")
                        RaisePropertyChanged("ContractKey");
                };
            }
        }

        /// <summary>
        /// Retorna a chave do contrato do objecto que tem objecto de valores.
        /// </summary>
        [DisplayName("Contrato")]
        [Key]
        [Category("Geral")]
        [JsonProperty("contract")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        public string ContractKey
        {
            get
            {
                // Falls back to the stored key when no contract is set.
                return InnerContractKey;
            }
        }

        /// <summary>
        /// Retorna a chave do contrato do objecto que tem objecto de valores.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey
        {
            get
            {
                // Prefers the linked contract's key and falls back to the stored key, so the value
                // is usable before the contract is resolved.
                return Contract?.ContractKey ?? _innerContractKey;
            }

            set
            {
                _innerContractKey = value;
                // The stored key only shows through ContractKey indirectly, but bindings are still
                // told to refresh that column.
                RaisePropertyChanged("ContractKey");
            }
        }

        /// <summary>
        /// Propriedade com o Código de CentroCusto para mapear com o Valor da Dimension..
        /// </summary>
        [DisplayName("Centro de Custo")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string CodigoCentroCusto { get; set; }

        /// <summary>
        /// Propriedade com o Valor da Dimensão CentroCusto .
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [DisplayName("Centro de Custo")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string CentroCusto { get; set; }
        /// <summary>
        /// Propriedade com o Código de PlanoFuncional para mapear com o Valor da Dimension..
        /// </summary>

        [DisplayName("Plano Funcional")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string CodigoPlanoFuncional { get; set; }

        /// <summary>
        /// Propriedade com o Valor da Dimensão PlanoFuncional .
        /// </summary>

        [Browsable(false)]
        [XmlIgnore]
        [DisplayName("Plano Funcional")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string PlanoFuncional { get; set; }


        /// <summary>
        /// Propriedade com o Código de Analitica para mapear com o Valor da Dimension..
        /// </summary>

        [DisplayName("Analítica")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string CodigoAnalitica { get; set; }

        /// <summary>
        /// Propriedade com o Valor da Dimensão Analitica .
        /// </summary>

        [Browsable(false)]
        [XmlIgnore]
        [DisplayName("Analítica")]
        [ReadOnly(true)]
        [Category("Dimensões")]
        public string Analitica { get; set; }

        /// <summary>
        /// Propriedade da % da dimensão.
        /// </summary>
        [DisplayName("Percentagem")]
        [Category("Dimensões")]

        public decimal Percentage { get; set; }

        /// <summary>
        /// Propriedade do período inicial da dimensão.
        /// </summary>
        [DisplayName("Periodo Inicial")]
        [Category("Dimensões")]

        public DateTime PeriodStart { get; set; }

        /// <summary>
        /// Obtém se a entidade foi integrada com sucesso.
        /// </summary>
        [Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]

        [JsonIgnore]
        [DisplayName("Integrado")]
        [ReadOnly(true)]
        [XmlIgnore]
        [Category("Geral")]
        public bool Imported
        {
            get
            {
                return _imported;
            }

            set
            {
                if (_imported != value)
                {
                    _imported = value;
                    RaisePropertyChanged("Imported");
                }
            }
        }

        /// <summary>
        /// Null-conditional call so raising with no subscribers is a no-op.
        /// </summary>
        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
