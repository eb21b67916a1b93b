using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a AbsenceResource.
    /// </summary>
    [Description("Ausências")]
    public class AbsenceResource : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Parent contract; Company reads through it and is null without it, ContractKey
        /// falls back to the stored key.
        /// </summary>
        Contract _contract;
        PropertyChangedEventHandler _contractChanged;
        bool _imported;

        DateTime? _startDate;
        DateTime? _endDate;
        decimal? _duration;
        decimal? _percentage;
        string _absenceType;
        string _innerContractKey;
        string _remarks;
        UnitEnumeration _unit;


        /// <summary>
        /// Records start selected, so a new absence is transferred unless the user clears it.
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
                // Only a real change raises the event and cascades, which keeps the contract and
                // the absence from re-triggering each other.
                if (_selecionado != value)
                {
                    _selecionado = value;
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
        /// Retorna o contrato do objecto que tem dependência.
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
                RaisePropertyChanged("ContractKey");

                // The previous contract's handler was removed above; a null contract detaches.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = delegate (object sender, PropertyChangedEventArgs e)
                {
                    if (AppConfiguration.Environment.AutoSelectDependencies)
                    {
                        // With AutoSelectDependencies on, the absence copies the contract's
                        // Selected in both directions, including deselection.
                        if (e.PropertyName == "Selected") Selected = value.Selected;
                    }

                    // Relays the contract's key change so the Contrato column refreshes.
                    if (e.PropertyName == "ContractKey")
                        RaisePropertyChanged("ContractKey");
                };
            }
        }

        /// <summary>
        /// Retorna a chave do contrato do objecto que tem dependência.
        /// </summary>
        [DisplayName("Contrato")]
        [Key]
        [Category("Geral")]
        [JsonProperty("contract")]

        public string ContractKey
        {
            get
            {
                return InnerContractKey;
            }
        }


        /// <summary>
        /// Retorna a chave do contrato do objecto que tem dependência.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey
        {
            get
            {
                // Falls back to the stored key when no contract is linked yet.
                return Contract?.ContractKey ?? _innerContractKey;
            }

            set
            {
                _innerContractKey = value;
                RaisePropertyChanged("ContractKey");
            }
        }


        /// <summary>
        /// Obtém ou define o tipo de ausência.
        /// </summary>
        [JsonProperty("absenceType")]
        [MappItemAttribute("AbsenceTypes")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Tipo de Ausência")]
        [Category("Geral")]
        [Key]
        public virtual string AbsenceType
        {
            get { return _absenceType; }
            set
            {
                _absenceType = value;
                RaisePropertyChanged("AbsenceType");
            }
        }

        /// <summary>
        /// Obtém ou define o identificador do tipo de ausencia interno.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerAbsenceType { get; set; }

        /// <summary>
        /// Obtém ou define a data de início da ausência.
        /// </summary>
        [JsonProperty("startDate")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Data Início")]
        [Category("Geral")]
        [Key]
        public virtual DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        /// <summary>
        /// Obtém ou define a data de fim da ausência.
        /// </summary>
        [JsonProperty("endDate")]
        [DisplayName("Data de Fim")]
        [Category("Geral")]
        public virtual DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Obtém ou define a duração da ausência.
        /// </summary>
        [JsonProperty("duration")]
        [DisplayName("Duração")]
        [Category("Geral")]
        public virtual decimal? Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Obtém ou define a percentagem da ausência.
        /// </summary>
        [JsonProperty("percentage")]
        [DisplayName("Percentagem")]
        [Category("Geral")]
        public virtual decimal? Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
                RaisePropertyChanged("Percentage");
            }
        }

        /// <summary>
        /// Obtém ou define o campo observações
        /// </summary>
        [JsonProperty("remarks")]
        [DisplayName("Observações")]
        [Category("Geral")]
        public virtual string Remarks
        {
            get { return _remarks; }
            set
            {
                _remarks = value;
                RaisePropertyChanged("Remarks");
            }
        }

        /// <summary>
        /// Obtém ou define o código da empresa.
        /// </summary>
        [DisplayName("Empresa")]
        [Category("Geral")]
        [Browsable(false)]
        [JsonProperty("company")]
        public string Company
        {
            get
            {
                // Serialized as "company" from the contract; without a contract it is null.
                return Contract?.Company;
            }
        }

        /// <summary>
        /// Obtém ou define a unidade da duração da Ausencia.
        /// </summary>
        [JsonProperty("unit")]
        [DisplayName("Unidade")]
        [Category("Geral")]
        public virtual UnitEnumeration Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                RaisePropertyChanged("Unit");
            }
        }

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
        /// Raises PropertyChanged only when someone is subscribed.
        /// </summary>
        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
