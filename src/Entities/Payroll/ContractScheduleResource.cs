using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a contract Schedule.
    /// </summary>
    [Description("Horário do Contrato")]
    public class ContractScheduleResource : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Records start with _imported false; it turns true only after a successful transfer.
        /// </summary>
        bool _imported;
        Contract _contract;
        PropertyChangedEventHandler _contractChanged;
        DateTime? _startDate;
        DateTime? _endDate;
        string _schedule;
        string _innerContractKey;
        string _contractScheduleKey;

        /// <summary>
        /// Evento para interação com o framework.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Schedules start selected, so they are transferred by default.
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
                // Only a real change raises the event and cascades to the contract.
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
        /// Retorna a empresa.
        /// </summary>
        [DisplayName("Empresa")]
        [Category("Geral")]
        [Browsable(false)]
        [JsonProperty("company")]
        public string Company
        {
            get
            {
                // Read from the contract and null while none is set.
                return Contract?.Company;
            }
        }

        /// <summary>
        /// Retorna a chave do registo na base de dados Primavera (PriEngine).
        /// </summary>
        [Browsable(false)]
        public string ContractScheduleKey
        {
            get
            {
                return _contractScheduleKey;
            }

            set
            {
                _contractScheduleKey = value;
                RaisePropertyChanged("ContractScheduleKey");
            }
        }

        /// <summary>
        /// Retorna a chave do contrato a que o horário pertence.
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
                return Contract?.ContractKey ?? _innerContractKey;
            }

            set
            {
                _innerContractKey = value;
                RaisePropertyChanged("ContractKey");
            }
        }

        /// <summary>
        ///  Obtém ou define o horário.
        /// </summary>
        [MappItemAttribute("Schedules")]
        [JsonProperty("schedule")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Horário")]
        [Key]
        [Category("Geral")]
        public string Schedule
        {
            get
            {
                return _schedule;
            }

            set
            {
                _schedule = value;
                RaisePropertyChanged("Schedule");
            }
        }

        /// <summary>
        ///  Obtém ou define o horário interno.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerSchedule { get; set; }

        /// <summary>
        /// Data de Inicio do Horário.
        /// </summary>
        [JsonProperty("startDate")]
        [DisplayName("Data de Início")]
        [Category("Geral")]
        public DateTime? StartDate
        {
            get
            {
                // Clamps the start to the contract's hiring date: a schedule starting 2020-01-01
                // on a contract hired 2020-03-01 reports 2020-03-01. With no contract the stored
                // date is returned, and with neither the start stays empty.
                return (_startDate.GetValueOrDefault(_contract?.HiringDate ?? default(DateTime)) < _contract?.HiringDate) ? _contract.HiringDate : _startDate;
            }

            set
            {
                _startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        /// <summary>
        /// Data de Fim do Horário.
        /// </summary>
        [JsonProperty("endDate")]
        [DisplayName("Data de Fim")]
        [Category("Geral")]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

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
                        // With AutoSelectDependencies on, the schedule copies the contract's
                        // Selected, including deselection.
                        if (e.PropertyName == "Selected") Selected = value.Selected;
                    }

                    if (e.PropertyName == "ContractKey")
                        RaisePropertyChanged("ContractKey");
                };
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

        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
