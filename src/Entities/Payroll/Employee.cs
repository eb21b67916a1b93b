/*
 * Holds one employee record for a payroll import: personal data, contact details, address,
 * identity document and professional position. Each value sits behind a setter that raises
 * PropertyChanged with the property's name, so bindings and grids refresh. Validation and display
 * are declared through attributes: required fields, length limits, labels, category groupings, and
 * a key on EmployeeKey. Selected and Imported raise the event only on a real change, while every
 * other setter raises it on each assignment. Education entries are carried as a separate
 * collection initialized empty.
 */
using System;
using System.ComponentModel;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Implements ISelectable. Unlike ContractsPlan, selecting an employee cascades to no other
    /// object.
    /// </summary>
    [Description("Colaborador")]
    public class Employee : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Starts true, so every new employee is selected by default. Because the setter skips
        /// unchanged values, this initial state raises no event.
        /// </summary>
        private bool _selecionado = true;
        [DisplayName("Selecionado")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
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
                // Repeated writes of the same value stay silent, so code that sets Selected in
                // bulk only notifies listeners for records that actually flip.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        private string _employeeKey;
        /// <summary>
        /// The record's only key and the value ToString returns. Capped at 20 characters and
        /// explicitly left editable with ReadOnly(false).
        /// </summary>
        [DisplayName("Código")]
        [ReadOnly(false)]
        [MaxLength(20, ErrorMessage = "O Código deverá ter no máximo de 20 caracteres.")]
        [DataAnnotations.Key]
        [Category("Informação Pessoal")]
        public string EmployeeKey
        {
            get
            {
                return _employeeKey;
            }
            set
            {
                _employeeKey = value;
                // Raises on every assignment, including writing the same key again, so listeners
                // must tolerate duplicate notifications.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeKey"));
            }
        }

        private string _name;
        /// <summary>
        /// Required full name up to 100 characters. SearchTerm below holds a shorter required form
        /// capped at 20.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Nome")]
        [MaxLength(100, ErrorMessage = "O Nome deverá ter no máximo 100 caracteres.")]
        [Category("Informação Pessoal")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        private string _searchTerm;
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Nome Abrev.")]
        [MaxLength(20, ErrorMessage = "O Nome Abreviado deverá ter no máximo 20 caracteres.")]
        [Category("Informação Pessoal")]
        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
            set
            {
                _searchTerm = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SearchTerm"));
            }
        }

        private string _taxID;
        /// <summary>
        /// TaxID and NISS are both required and limited to 20 characters, but their length limits
        /// carry no custom message, unlike the neighbouring fields.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("NIF")]
        [MaxLength(20)]
        [Category("Informação Pessoal")]
        public string TaxID
        {
            get
            {
                return _taxID;
            }
            set
            {
                _taxID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TaxID"));
            }
        }

        private string _niss;
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("NISS")]
        [MaxLength(20)]
        [Category("Informação Pessoal")]
        public string NISS
        {
            get
            {
                return _niss;
            }
            set
            {
                _niss = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NISS"));
            }
        }

        private string _country;
        /// <summary>
        /// Required and capped at two characters. Nationality further down follows the same rule.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("País")]
        [MaxLength(2, ErrorMessage = "O País deverá ter no máximo 2 caracteres.")]
        [Category("Informação Pessoal")]
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Country"));
            }
        }


        private string _electronicMail;
        /// <summary>
        /// Optional because there is no Required attribute. The EmailAddress check lets null
        /// through, so only a supplied value is tested.
        /// </summary>
        [DisplayName("Email")]
        [MaxLength(100, ErrorMessage = "O EMail deverá ter no máximo 100 caracteres.")]
        [DataAnnotations.EmailAddress]
        [Category("Informação Pessoal")]
        public string ElectronicMail
        {
            get
            {
                return _electronicMail;
            }
            set
            {
                _electronicMail = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ElectronicMail"));
            }
        }

        private string _websiteUrl;
        /// <summary>
        /// Labelled LinkedIn but stored as WebsiteUrl, and limited to 255 characters with a
        /// UriAttribute check.
        /// </summary>
        [DisplayName("LinkedIn")]
        [MaxLength(255, ErrorMessage = "O LinkedIn deverá ter no máximo 255 caracteres.")]
        [UriAttribute]
        [Category("Informação Pessoal")]
        public string WebsiteUrl
        {
            get
            {
                return _websiteUrl;
            }
            set
            {
                _websiteUrl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WebsiteUrl"));
            }
        }


        private string _mobile;
        [DisplayName("Telemóvel")]
        [MaxLength(20, ErrorMessage = "O Telemóvel deverá ter no máximo 20 caracteres.")]
        [Category("Informação Pessoal")]
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Mobile"));
            }
        }

        private string _telephone;
        /// <summary>
        /// Serialized in JSON as personalContact instead of the property name, so payloads produced
        /// or read elsewhere must use that name.
        /// </summary>
        [JsonProperty("personalContact")]
        [DisplayName("Telefone")]
        [MaxLength(20, ErrorMessage = "O Telefone deverá ter no máximo 20 caracteres.")]
        [Category("Informação Pessoal")]
        public string Telephone
        {
            get
            {
                return _telephone;
            }
            set
            {
                _telephone = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Telephone"));
            }
        }

        private GenderType _gender;
        /// <summary>
        /// Enum value type: an employee that never sets it holds the enum's zero value.
        /// </summary>
        [DisplayName("Sexo")]
        [Category("Informação Pessoal")]
        public GenderType Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Gender"));
            }
        }

        private DateTime _birthDate;
        /// <summary>
        /// DateTime is a value type, so an unset birth date holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Data de Nascimento")]
        [Category("Informação Pessoal")]
        public DateTime BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                _birthDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BirthDate"));
            }
        }

        private string _position;
        /// <summary>
        /// Carries a MappItem pointing at Positions and a 20-character limit. InnerPosition below
        /// is a separate value with no change notification.
        /// </summary>
        [MappItem("Positions")]
        [DisplayName("Função")]
        [MaxLength(20, ErrorMessage = "A Função deverá ter no máximo 20 caracteres.")]
        [Category("Situação Profissional")]
        public string Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
            }
        }

        /// <summary>
        /// Plain auto-property: it raises no event and is hidden from the grid and from JSON, so it
        /// does not travel with the serialized employee.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public string InnerPosition
        {
            get; set;
        }

        private string _streetName;
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Rua")]
        [MaxLength(100, ErrorMessage = "A Rua deverá ter no máximo 20 caracteres.")]
        [Category("Morada")]
        public string StreetName
        {
            get
            {
                return _streetName;
            }
            set
            {
                _streetName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StreetName"));
            }
        }


        private string _buildingNumber;
        [DisplayName("Número de Porta")]
        [MaxLength(20, ErrorMessage = "O Número de Porta deverá ter no máximo 20 caracteres.")]
        [Category("Morada")]
        public string BuildingNumber
        {
            get
            {
                return _buildingNumber;
            }
            set
            {
                _buildingNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BuildingNumber"));
            }
        }


        private string _postalZone;
        /// <summary>
        /// Postal code is required, whereas BuildingNumber above is optional. Both are limited to
        /// 20 characters.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Cód. Postal")]
        [MaxLength(20, ErrorMessage = "O Código Postal deverá ter no máximo 20 caracteres.")]
        [Category("Morada")]
        public string PostalZone
        {
            get
            {
                return _postalZone;
            }
            set
            {
                _postalZone = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PostalZone"));
            }
        }

        private string _cityName;
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Localidade")]
        [MaxLength(100, ErrorMessage = "A Localidade deverá ter no máximo 20 caracteres.")]
        [Category("Morada")]
        public string CityName
        {
            get
            {
                return _cityName;
            }
            set
            {
                _cityName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CityName"));
            }
        }

        private DocumentTypeEnumeration _idDocType;
        /// <summary>
        /// Like Gender, this enum starts at its zero value when never assigned.
        /// </summary>
        [DisplayName("Tipo de Doc. de Identificação")]
        [Category("Documento de Identificação")]
        public DocumentTypeEnumeration IdDocType
        {
            get
            {
                return _idDocType;
            }
            set
            {
                _idDocType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdDocType"));
            }
        }

        private string _idDocNumber;
        /// <summary>
        /// The document number is required, while its validity, issue date and issue location are
        /// optional.
        /// </summary>
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Número de Doc.Id.")]
        [MaxLength(20, ErrorMessage = "O Número de Documento de Identificação deverá ter no máximo 20 caracteres.")]
        [Category("Documento de Identificação")]
        public string IdDocNumber
        {
            get
            {
                return _idDocNumber;
            }
            set
            {
                _idDocNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdDocNumber"));
            }
        }

        private DateTime? _idDocValidity;
        /// <summary>
        /// Validity and issue date are nullable, so a document may have neither. No attribute ties
        /// them to each other or to IdDocType.
        /// </summary>
        [DisplayName("Validade Doc.Id.")]
        [Category("Documento de Identificação")]
        public DateTime? IdDocValidity
        {
            get
            {
                return _idDocValidity;
            }
            set
            {
                _idDocValidity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdDocValidity"));
            }
        }

        private string _idDocIssueLocation;
        [DisplayName("Local Emissão do Doc.Id.")]
        [MaxLength(255, ErrorMessage = "O Local de Emissão do Documento de Identificação deverá ter no máximo 255 caracteres.")]
        [Category("Documento de Identificação")]
        public string IdDocIssueLocation
        {
            get
            {
                return _idDocIssueLocation;
            }
            set
            {
                _idDocIssueLocation = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdDocIssueLocation"));
            }
        }


        private DateTime? _idDocIssueDate;
        [DisplayName("Data Emissão Doc.Id.")]
        [Category("Documento de Identificação")]
        public DateTime? IdDocIssueDate
        {
            get
            {
                return _idDocIssueDate;
            }
            set
            {
                _idDocIssueDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdDocIssueDate"));
            }
        }

        private string _nationality;
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Nacionalidade")]
        [MaxLength(2, ErrorMessage = "O País deverá ter no máximo 2 caracteres.")]
        [Category("Documento de Identificação")]
        public string Nationality
        {
            get
            {
                return _nationality;
            }
            set
            {
                _nationality = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Nationality"));
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public IEnumerable<EmployeeEducationsResource> EmployeeEducations { get; set; } = new List<EmployeeEducationsResource>();

        private bool _imported;
        /// <summary>
        /// Read-only in the grid and excluded from both JSON and XML, so the flag exists only in
        /// memory for the current run.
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
                // Uses the same change guard as Selected, so only a flip raises the event.
                if (_imported != value)
                {
                    _imported = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imported"));
                }
            }
        }

        /// <summary>
        /// Every setter raises this with its property name written as a string literal. Renaming a
        /// property without updating its literal makes bound views miss the change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Lists and grids therefore show the employee code. An employee with no key yields null.
        /// </summary>
        public override string ToString()
        {
            return EmployeeKey;
        }
    }
}
