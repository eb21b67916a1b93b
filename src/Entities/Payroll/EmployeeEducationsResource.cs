using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a EmployeeEducationsResource.
    /// </summary>
    [Description("Formação Académica")]
    public class EmployeeEducationsResource : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Parent employee; EmployeeKey reads through it and falls back to the stored key.
        /// </summary>
        Employee _employee;
        PropertyChangedEventHandler _employeeChanged;

        string _education;
        DateTime? _obtainedDate;
        string _country;
        string _innerEmployeeKey;

        /// <summary>
        /// Education records start selected, so they are transferred by default.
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
                // Only a real change raises the event and cascades to the employee.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    RaisePropertyChanged("Selected");

                    //Selecionar o registo que é dependente dele se o Environment.AutoSelectDependencies estiver ativo
                    if (AppConfiguration.Environment.AutoSelectDependencies) if (value && Employee != null) if (!Employee.Selected) Employee.Selected = true;
                }
            }
        }


        /// <summary>
        /// Retorna o funcionário do objecto que tem dependência.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Employee Employee
        {
            get
            {
                return _employee;
            }

            set
            {
                if (_employee != null) _employee.PropertyChanged -= _employeeChanged;
                _employee = value;
                RaisePropertyChanged("EmployeeKey");

                // The previous employee's handler was removed above; a null employee detaches.
                if (_employee != null) _employee.PropertyChanged += _employeeChanged = delegate (object sender, PropertyChangedEventArgs e)
                {
                    if (AppConfiguration.Environment.AutoSelectDependencies)
                    {
                        // Copies the employee's Selected both ways while AutoSelectDependencies is
                        // on.
                        if (e.PropertyName == "Selected") Selected = value.Selected;
                    }

                    // Relays the employee's key change so the Colaborador column refreshes.
                    if (e.PropertyName == "EmployeeKey")
                        RaisePropertyChanged("EmployeeKey");
                };
            }
        }


        /// <summary>
        /// Retorna a chave do funcionário do objecto que tem dependência.
        /// </summary>
        [DisplayName("Colaborador")]
        [Category("Geral")]
        [JsonIgnore]
        public string EmployeeKey
        {
            // JsonIgnore: the employee key is not part of the serialized education payload.
            get
            {
                return InnerEmployeeKey;
            }
        }


        /// <summary>
        /// Retorna a chave do funcionário do objecto que tem dependência.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerEmployeeKey
        {
            get
            {
                // Falls back to the stored key when no employee is linked yet.
                return Employee?.EmployeeKey ?? _innerEmployeeKey;
            }

            set
            {
                _innerEmployeeKey = value;
                RaisePropertyChanged("EmployeeKey");
            }
        }

        /// <summary>
        /// Obtém ou define a formação académica.
        /// </summary>
        [MappItemAttribute("Educations")]
        [JsonProperty("education")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Formação Académica")]
        [Category("Geral")]
        public virtual string Education
        {
            get { return _education; }
            set
            {
                _education = value;
                RaisePropertyChanged("Education");
            }

        }

        /// <summary>
        ///  Obtém ou define a formação académica interna.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerEducation { get; set; }

        /// <summary>
        /// Kept on the ERP side only and never serialized.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerEducationLevel { get; set; }


        /// <summary>
        /// Obtém ou define a data de obtenção.
        /// </summary>
        [JsonProperty("obtainedDate")]
        [DisplayName("Data de Obtenção")]
        [Category("Geral")]
        public virtual DateTime? ObtainedDate
        {
            get { return _obtainedDate; }
            set
            {
                _obtainedDate = value;
                RaisePropertyChanged("ObtainedDate");
            }
        }

        /// <summary>
        /// Obtém ou define o país.
        /// </summary>
        [JsonProperty("country")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("País")]
        [MaxLength(2,ErrorMessage = "O País deverá ter no máximo 2 caracteres.")]
        [Category("Geral")]
        public virtual string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                RaisePropertyChanged("Country");
            }
        }


        /// <summary>
        /// Evento para interação com o framework.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
