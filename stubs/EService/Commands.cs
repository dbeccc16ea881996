// Stand-in for the practice's M1 server behind the eService: answers the decrypted commands
// ({"Method","Execmode","PARAMETER"}) with the inner envelope {"IsFaulted","ErrorCode","Error","DATA"},
// computed from the practice data file for the practice, list and dates asked. It also stands for the licence
// server: Activation answers every module as not activated, always.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Newtonsoft.Json.Linq;

namespace EService
{
    public sealed class Commands
    {
        private sealed class CommandException : Exception
        {
            public CommandException(int code, string message, string userMessage = null) : base(message)
            {
                Code = code;
                UserMessage = userMessage;
            }

            public int Code { get; }

            public string UserMessage { get; }
        }

        /// <summary>The API levels the server speaks (PatientAPI of EServiceProxy, StatisticAPI of EServiceStatisticProxy).</summary>
        private static readonly JArray SupportedApis = new JArray(
            new JObject { ["NAME"] = "PatientAPI", ["LEVEL"] = 2 },
            new JObject { ["NAME"] = "StatisticAPI", ["LEVEL"] = 1 });

        private const int NotActivated = 0;

        private readonly PracticeData data;

        public Commands(PracticeData data)
        {
            this.data = data;
        }

        public JObject Execute(JObject command)
        {
            string method = command.Value<string>("Method");
            string mode = (command.Value<string>("Execmode") ?? "GET").ToUpperInvariant();
            JObject p = command["PARAMETER"] as JObject ?? new JObject();
            lock (data.Gate)
            {
                try
                {
                    if (method == "Activation" && mode == "GET")
                        return Activation(p);
                    var user = data.FindUser(Text(p, "Username"), Text(p, "Password"));
                    if (method == "ValidateUser" && mode == "GET")
                        return Success("VALIDATEUSER", user != null);
                    if (user == null)
                        throw new CommandException(401, "Invalid user name or password.", "Benutzername oder Passwort ist falsch.");

                    switch (method + "/" + mode)
                    {
                        case "EmployeeInfo/GET": return Success("EMPLOYEEINFO", data.Wire(Employee(user.Value<long>("employeeId"))));
                        case "EmployeeImage/GET": return Image("EMPLOYEEIMAGE", Employee(RequireLong(p, "EmployeeId")));
                        case "Practices/GET": return Success("PRACTICES", new JArray(data.Array("practices").Select(data.Wire)));
                        case "EmployeeConfiguration/GET": return Success("EMPLOYEECONFIGURATION", new JArray(data.Array("configurations").Select(data.Wire)));
                        case "PatientFileTypes/GET": return PatientFileTypes(p);
                        case "AppointmentLists/GET": return Lists(p, "appointmentLists", "APPOINTMENTLISTS", "APPOINTMENT", "APPOINTMENTLISTID");
                        case "AppointmentListItems/GET": return ListItems(p, "appointmentLists", "AppointmentListId", "APPOINTMENTLISTITEMS", "APPOINTMENT", "APPOINTMENTLISTID");
                        case "WaitingLists/GET": return Lists(p, "waitingLists", "WAITINGLISTS", "APPOINTMENT", "WAITINGLISTID");
                        case "WaitingListItems/GET": return ListItems(p, "waitingLists", "WaitingListId", "WAITINGLISTITEMS", "APPOINTMENT", "WAITINGLISTID");
                        case "RecallLists/GET": return Lists(p, "recallLists", "RECALLLISTS", "RECALL", "RECALLLISTID");
                        case "RecallListItems/GET": return ListItems(p, "recallLists", "RecallListId", "RECALLLISTITEMS", "RECALL", "RECALLLISTID");
                        case "Patient/GET": return Success("PATIENT", data.Wire(Patient(RequireLong(p, "PatientId"), RequireLong(p, "PracticeId"))));
                        case "PatientImage/GET": return Image("PATIENTIMAGE", Patient(RequireLong(p, "PatientId"), null));
                        case "PatientFile/GET": return PatientFile(p, user);
                        case "PatientFileEntry/GET": return PatientFileEntry(p, user);
                        case "PatientFileEntry/DEL": return DeletePatientFileEntry(p, user);
                        case "PatientFile/SET": return SetPatientFile(p, user);
                        case "BillingCertificates/GET": return BillingCertificates(p);
                        case "Benefits/GET": return Benefits(p);
                        case "PatientSearch/GET": return PatientSearch(p);
                        case "EmployeeRelations/GET": return EmployeeRelations(p);
                        case "TextModules/GET": return TextModules(p);
                        case "Statistics/GET": return Success("STATISTICS", new JArray(data.Array("statistics").Select(data.Wire)));
                        case "StatisticData/GET": return StatisticData(p);
                        default:
                            throw new CommandException(501, string.Format("Unknown command {0} ({1}).", method, mode));
                    }
                }
                catch (CommandException e)
                {
                    return Failed(e.Code, e.Message, e.UserMessage);
                }
                catch (Exception e)
                {
                    return Failed(500, e.GetType().Name + ": " + e.Message, null);
                }
            }
        }

        #region Envelope

        public static JObject Success(JToken dataObject)
        {
            return new JObject
            {
                ["IsFaulted"] = false,
                ["ErrorCode"] = 200,
                ["Error"] = JValue.CreateNull(),
                ["DATA"] = dataObject ?? JValue.CreateNull(),
            };
        }

        public static JObject Success(string property, JToken value)
        {
            return Success(new JObject { [property] = value });
        }

        public static JObject Failed(int code, string internalMessage, string userMessage)
        {
            return new JObject
            {
                ["IsFaulted"] = true,
                ["ErrorCode"] = code,
                ["Error"] = new JObject { ["InternalMessage"] = internalMessage, ["UserMessage"] = userMessage },
                ["DATA"] = JValue.CreateNull(),
            };
        }

        #endregion

        #region Parameters

        private static JToken Param(JObject p, string name)
        {
            return p.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(JObject p, string name)
        {
            var value = Param(p, name) as JValue;
            return value == null || value.Value == null ? null : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        public static long? AsLong(JToken token)
        {
            var value = token as JValue;
            if (value == null || value.Value == null)
                return null;
            string text = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            long result;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (long?)null;
        }

        private static long? Long(JObject p, string name)
        {
            return AsLong(Param(p, name));
        }

        private static long RequireLong(JObject p, string name)
        {
            long? value = Long(p, name);
            if (value == null)
                throw new CommandException(400, "Parameter " + name + " is missing.");
            return value.Value;
        }

        private static bool Bool(JObject p, string name)
        {
            string value = Text(p, name);
            return value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1");
        }

        private DateTime? Date(JObject p, string name)
        {
            try
            {
                return data.ParseDate(Text(p, name));
            }
            catch (FormatException)
            {
                throw new CommandException(400, "Parameter " + name + " is no date.");
            }
        }

        private static bool InRange(DateTime? date, DateTime? from, DateTime? to)
        {
            if (date == null)
                return true;
            return (from == null || date.Value.Date >= from.Value.Date) && (to == null || date.Value.Date <= to.Value.Date);
        }

        #endregion

        #region Lookups

        private JObject Employee(long id)
        {
            var employee = data.FindEmployee(id);
            if (employee == null)
                throw new CommandException(404, "Unknown employee " + id + ".");
            return employee;
        }

        private JObject Patient(long id, long? practiceId)
        {
            var patient = data.FindPatient(id);
            if (patient == null || (practiceId != null && !data.PatientInPractice(patient, practiceId.Value)))
                throw new CommandException(404, "Unknown patient " + id + ".");
            return patient;
        }

        private void RequirePractice(long id)
        {
            if (!data.PracticeExists(id))
                throw new CommandException(404, "Unknown practice " + id + ".");
        }

        private static JObject Image(string property, JObject owner)
        {
            string image = owner.Value<string>("image");
            return string.IsNullOrEmpty(image) ? Success(null) : Success(property, image);
        }

        #endregion

        #region Activation

        private JObject Activation(JObject p)
        {
            var activations = new JArray();
            foreach (var module in (Text(p, "ModuleId") ?? string.Empty).Split(',').Select(m => m.Trim()).Where(m => m.Length > 0))
                activations.Add(new JObject { ["MODULEID"] = module, ["ACTIVATION"] = NotActivated });
            return Success(new JObject { ["ACTIVATION"] = activations, ["SUPPORTEDAPIS"] = SupportedApis.DeepClone() });
        }

        #endregion

        #region Lists

        private JObject PatientFileTypes(JObject p)
        {
            long configurationId = RequireLong(p, "ConfigurationId");
            var types = new JArray();
            foreach (var type in data.Array("patientFileTypes").OrderBy(t => t.Value<long>("ORDERNR")))
            {
                long? own = AsLong(type["CONFIGURATIONID"]);
                if (own != null && own != configurationId)
                    continue;
                var wire = data.Wire(type);
                wire["CONFIGURATIONID"] = configurationId;
                types.Add(wire);
            }
            return Success("PATIENTFILETYPES", types);
        }

        private JObject Lists(JObject p, string listsKey, string resultKey, string dateKey, string listIdKey)
        {
            long practiceId = RequireLong(p, "PracticeId");
            RequirePractice(practiceId);
            long? configurationId = Long(p, "ConfigurationId");
            DateTime? from = Date(p, "Datefrom"), to = Date(p, "Dateto");
            var lists = new JArray();
            foreach (var list in data.Array(listsKey))
            {
                if (!data.PracticeCovers(practiceId, list.Value<long>("PRACTICEID")))
                    continue;
                long? listConfiguration = AsLong(list["configurationId"]);
                if (configurationId != null && listConfiguration != null && listConfiguration != configurationId)
                    continue;
                var wire = data.Wire(list);
                wire["ITEMCOUNT"] = Occurrences(list, dateKey, listIdKey, from, to).Count();
                lists.Add(wire);
            }
            return Success(resultKey, lists);
        }

        private JObject ListItems(JObject p, string listsKey, string listIdParameter, string resultKey, string dateKey, string listIdKey)
        {
            long listId = RequireLong(p, listIdParameter);
            var list = data.Array(listsKey).FirstOrDefault(l => l.Value<long>("ID") == listId);
            if (list == null)
                throw new CommandException(404, "Unknown list " + listId + ".");
            var items = Occurrences(list, dateKey, listIdKey, Date(p, "Datefrom"), Date(p, "Dateto"));
            return Success(resultKey, new JArray(items.OrderBy(i => i.Value<string>(dateKey), StringComparer.Ordinal)));
        }

        /// <summary>The items of a list that fall into the dates asked; an "@every" item once for each date.</summary>
        private IEnumerable<JObject> Occurrences(JObject list, string dateKey, string listIdKey, DateTime? from, DateTime? to)
        {
            DateTime first = (from ?? to ?? data.Today).Date, last = (to ?? from ?? data.Today).Date;
            foreach (var item in PracticeData.Array(list, "items"))
            {
                string when = item.Value<string>(dateKey);
                if (data.IsEvery(when))
                {
                    int n = 0;
                    for (var day = first; day <= last && n < 366; day = day.AddDays(1), n++)
                    {
                        var wire = (JObject)data.Wire(item, day);
                        if (n > 0)
                            wire["ID"] = item.Value<long>("ID") + 1000000L * n;
                        yield return CompleteItem(wire, list, listIdKey);
                    }
                }
                else if (InRange(data.ParseDate(when), from, to))
                {
                    yield return CompleteItem(data.Wire(item), list, listIdKey);
                }
            }
        }

        /// <summary>Adds the list id and the patient's name, sex, birthday and image date to a list item.</summary>
        private JObject CompleteItem(JObject item, JObject list, string listIdKey)
        {
            item[listIdKey] = list.Value<long>("ID");
            long? patientId = AsLong(item["PATIENTID"]);
            var patient = patientId == null ? null : data.FindPatient(patientId.Value);
            if (patient != null)
            {
                foreach (var key in new[] { "FORENAME", "SURNAME", "SEX", "DATEOFBIRTH", "IMAGEUPDATE" })
                {
                    if (item[key] == null && patient[key] != null)
                        item[key] = data.Wire(patient[key], data.Today);
                }
            }
            return item;
        }

        #endregion

        #region Patient file

        private JObject EntryAttributes(JObject entry, JObject user)
        {
            var explicitAttributes = entry["ATTRIBUTES"] as JObject;
            if (explicitAttributes != null)
                return (JObject)data.Wire(explicitAttributes, data.Today);
            // Without attributes of its own an entry may be changed by its author only.
            bool own = AsLong(entry["AUTHORID"]) == user.Value<long>("employeeId");
            return new JObject { ["DELETABLE"] = own, ["EDITABLE"] = own };
        }

        private JObject EntryWire(JObject patient, JObject entry, string attachments, bool attributes, JObject user)
        {
            var wire = data.Wire(entry);
            wire["PATIENTID"] = patient.Value<long>("ID");
            if (wire["PRACTICEID"] == null && patient["practiceId"] != null)
                wire["PRACTICEID"] = patient.Value<long>("practiceId");
            if (string.Equals(attachments, "None", StringComparison.OrdinalIgnoreCase))
            {
                wire.Remove("ATTACHMENTS");
            }
            else
            {
                foreach (var attachment in PracticeData.Array(wire, "ATTACHMENTS"))
                {
                    var body = attachment["BODY"] as JObject;
                    if (body == null)
                        continue;
                    string content = body.Value<string>("DATA");
                    if (body["LENGTH"] == null && !string.IsNullOrEmpty(content))
                        body["LENGTH"] = Convert.FromBase64String(content).Length;
                    if (string.Equals(attachments, "Headers", StringComparison.OrdinalIgnoreCase))
                        body.Remove("DATA");
                }
            }
            if (attributes)
                wire["ATTRIBUTES"] = EntryAttributes(entry, user);
            else
                wire.Remove("ATTRIBUTES");
            return wire;
        }

        private void AddImportantData(JObject result, JObject patient, string attachments, bool attributes, JObject user)
        {
            result["IMPORTANTDATA"] = new JArray(PracticeData.Array(patient, "importantData")
                .Select(e => EntryWire(patient, e, attachments, attributes, user)));
            result["LONGTERMMEDICATION"] = new JArray(PracticeData.Array(patient, "longTermMedication").Select(m =>
            {
                var wire = data.Wire(m);
                wire["PATIENTID"] = patient.Value<long>("ID");
                return wire;
            }));
        }

        private JObject PatientFile(JObject p, JObject user)
        {
            var patient = Patient(RequireLong(p, "PatientId"), RequireLong(p, "PracticeId"));
            DateTime? from = Date(p, "Datefrom"), to = Date(p, "Dateto");
            string attachments = Text(p, "Attachments") ?? "None";
            bool attributes = Bool(p, "Attributes");
            var result = new JObject
            {
                ["PATIENTFILE"] = new JArray(PracticeData.Array(patient, "patientFile")
                    .Where(e => InRange(data.ParseDate(e.Value<string>("EFFECTIVEDATE")), from, to))
                    .Select(e => EntryWire(patient, e, attachments, attributes, user))),
            };
            if (Bool(p, "ImportantData"))
                AddImportantData(result, patient, attachments, attributes, user);
            return Success(result);
        }

        /// <summary>The patient and the list (patient file or important data) holding the entry.</summary>
        private bool FindEntry(long id, out JObject patient, out JObject entry)
        {
            foreach (var candidate in data.Array("patients"))
            {
                entry = PracticeData.Array(candidate, "patientFile").Concat(PracticeData.Array(candidate, "importantData"))
                    .FirstOrDefault(e => AsLong(e["ID"]) == id);
                if (entry != null)
                {
                    patient = candidate;
                    return true;
                }
            }
            patient = null;
            entry = null;
            return false;
        }

        private JObject PatientFileEntry(JObject p, JObject user)
        {
            long id = RequireLong(p, "PatientFileEntryId");
            JObject patient, entry;
            if (!FindEntry(id, out patient, out entry))
                throw new CommandException(404, "Unknown patient file entry " + id + ".");
            string attachments = Text(p, "Attachments") ?? "None";
            bool attributes = Bool(p, "Attributes");
            var result = new JObject { ["PATIENTFILE"] = new JArray(EntryWire(patient, entry, attachments, attributes, user)) };
            if (Bool(p, "ImportantData"))
                AddImportantData(result, patient, attachments, attributes, user);
            return Success(result);
        }

        private JObject DeletePatientFileEntry(JObject p, JObject user)
        {
            long id = RequireLong(p, "PatientFileEntryId");
            JObject patient, entry;
            if (!FindEntry(id, out patient, out entry))
                throw new CommandException(404, "Unknown patient file entry " + id + ".");
            if (!EntryAttributes(entry, user).Value<bool>("DELETABLE"))
                throw new CommandException(403, "The entry " + id + " may not be deleted.", "Der Eintrag darf nicht gelöscht werden.");
            entry.Remove();
            return Success(null);
        }

        private JObject SetPatientFile(JObject p, JObject user)
        {
            var sent = Param(p, "PATIENTFILE") as JArray;
            if (sent == null)
                throw new CommandException(400, "Parameter PATIENTFILE is missing.");

            // Check every entry before anything is changed.
            var plan = new List<Tuple<JObject, JObject, JObject>>();
            foreach (var item in sent)
            {
                var given = item as JObject;
                if (given == null)
                    throw new CommandException(400, "PATIENTFILE holds no entry objects.");
                long? id = AsLong(given["ID"]);
                if (id == null || id == 0)
                {
                    long patientId = AsLong(given["PATIENTID"]) ?? 0;
                    plan.Add(Tuple.Create(Patient(patientId, null), (JObject)null, given));
                }
                else
                {
                    JObject patient, entry;
                    if (!FindEntry(id.Value, out patient, out entry))
                        throw new CommandException(404, "Unknown patient file entry " + id + ".");
                    if (!EntryAttributes(entry, user).Value<bool>("EDITABLE"))
                        throw new CommandException(403, "The entry " + id + " may not be changed.", "Der Eintrag darf nicht geändert werden.");
                    plan.Add(Tuple.Create(patient, entry, given));
                }
            }

            var stored = new JArray();
            foreach (var step in plan)
            {
                JObject patient = step.Item1, entry = step.Item2, given = step.Item3;
                if (entry == null)
                {
                    entry = (JObject)given.DeepClone();
                    entry["ID"] = data.NextPatientFileEntryId();
                    PracticeData.ArrayOf(patient, "patientFile").Add(entry);
                }
                else
                {
                    // An update without attachments (the day's file is loaded without them) keeps the stored ones.
                    foreach (var property in given.Properties().Where(x => x.Name != "ID" && x.Name != "ATTRIBUTES" && !(x.Name == "ATTACHMENTS" && !x.Value.HasValues)))
                        entry[property.Name] = property.Value.DeepClone();
                }
                stored.Add(EntryWire(patient, entry, "Full", true, user));
            }
            return Success("PATIENTFILE", stored);
        }

        #endregion

        #region Billing

        private JObject BillingCertificates(JObject p)
        {
            var patient = Patient(RequireLong(p, "PatientId"), RequireLong(p, "PracticeId"));
            DateTime? from = Date(p, "Datefrom"), to = Date(p, "Dateto");
            var certificates = PracticeData.Array(patient, "billingCertificates").Where(c =>
            {
                DateTime? validFrom = data.ParseDate(c.Value<string>("VALIDFROM"));
                DateTime? validTo = data.ParseDate(c.Value<string>("VALIDTO"));
                return (to == null || validFrom == null || validFrom.Value.Date <= to.Value.Date)
                    && (from == null || validTo == null || validTo.Value.Date >= from.Value.Date);
            });
            return Success("BILLINGCERTIFICATES", new JArray(certificates.Select(data.Wire)));
        }

        private JObject Benefits(JObject p)
        {
            long practiceId = RequireLong(p, "PracticeId");
            RequirePractice(practiceId);
            DateTime? from = Date(p, "Datefrom"), to = Date(p, "Dateto");
            var benefits = data.Array("patients")
                .Where(patient => data.PatientInPractice(patient, practiceId))
                .SelectMany(patient => PracticeData.Array(patient, "benefits"))
                .Where(b => InRange(data.ParseDate(b.Value<string>("CREATED")), from, to));
            return Success("BENEFITS", new JArray(benefits.Select(data.Wire)));
        }

        #endregion

        #region Patients and employees

        private JObject PatientSearch(JObject p)
        {
            long practiceId = RequireLong(p, "PracticeId");
            RequirePractice(practiceId);
            var words = (Text(p, "SearchText") ?? string.Empty)
                .Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            var found = new JArray();
            foreach (var patient in data.Array("patients").Where(x => data.PatientInPractice(x, practiceId)))
            {
                DateTime? birthday = data.ParseDate(patient.Value<string>("DATEOFBIRTH"));
                var known = new[]
                {
                    patient.Value<string>("FORENAME") ?? string.Empty,
                    patient.Value<string>("SURNAME") ?? string.Empty,
                    patient.Value<string>("ID"),
                    birthday == null ? string.Empty : birthday.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                };
                if (!words.All(w => known.Any(k => k.IndexOf(w, StringComparison.CurrentCultureIgnoreCase) >= 0)))
                    continue;
                var tag = new JObject();
                foreach (var key in new[] { "ID", "FORENAME", "SURNAME", "SEX", "DATEOFBIRTH", "IMAGEUPDATE" })
                {
                    if (patient[key] != null)
                        tag[key] = data.Wire(patient[key], data.Today);
                }
                found.Add(tag);
            }
            return Success("PATIENTSEARCH", found);
        }

        private JObject EmployeeRelations(JObject p)
        {
            Employee(RequireLong(p, "EmployeeId"));
            long practiceId = RequireLong(p, "PracticeId");
            RequirePractice(practiceId);
            // The physicians working at the practice asked, at one of its establishments or at the practice above it.
            var physicians = data.Array("employees").Where(e =>
            {
                if (e.Value<int>("ROLE") != 1)
                    return false;
                var practices = e["practiceIds"] as JArray;
                return practices == null || practices.Select(AsLong).Any(id => id != null &&
                    (data.PracticeCovers(practiceId, id.Value) || data.PracticeCovers(id.Value, practiceId)));
            });
            return Success("EMPLOYEERELATIONS", new JArray(physicians.Select(data.Wire)));
        }

        private JObject TextModules(JObject p)
        {
            long practiceId = RequireLong(p, "PracticeId");
            RequirePractice(practiceId);
            long configurationId = RequireLong(p, "ConfigurationId");
            var types = (Text(p, "Types") ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList();
            var modules = new JArray();
            foreach (var module in data.Array("textModules"))
            {
                long? practice = AsLong(module["PRACTICEID"]), configuration = AsLong(module["CONFIGURATIONID"]);
                string type = module.Value<string>("TYPEINTERNAL");
                if (practice != null && !data.PracticeCovers(practice.Value, practiceId) && !data.PracticeCovers(practiceId, practice.Value))
                    continue;
                if (configuration != null && configuration != configurationId)
                    continue;
                if (types.Count > 0 && !string.IsNullOrEmpty(type) && !types.Contains(type))
                    continue;
                var wire = data.Wire(module);
                wire["PRACTICEID"] = practice ?? practiceId;
                wire["CONFIGURATIONID"] = configuration ?? configurationId;
                wire["TYPEINTERNAL"] = type ?? string.Empty;
                modules.Add(wire);
            }
            return Success("TEXTMODULES", modules);
        }

        #endregion

        #region Statistics

        private JObject StatisticData(JObject p)
        {
            var settings = Param(p, "Settings") as JObject;
            if (settings == null)
                throw new CommandException(400, "Parameter Settings is missing.");
            string id = settings.Value<string>("ID");
            var statistic = data.Array("statistics").FirstOrDefault(s => s.Value<string>("ID") == id);
            if (statistic == null)
                throw new CommandException(404, "Unknown statistic " + id + ".");

            var result = new JObject { ["ID"] = id };
            var content = statistic["data"] as JObject ?? new JObject();
            result["PRESENTER"] = content["PRESENTER"] == null ? JValue.CreateNull() : data.Wire(content["PRESENTER"], data.Today);
            if (statistic.Value<string>("source") == "appointments")
                result["TABLES"] = AppointmentStatistic(settings);
            else
                result["TABLES"] = content["TABLES"] == null ? new JArray() : data.Wire(content["TABLES"], data.Today);
            return Success("STATISTICDATA", result);
        }

        /// <summary>Appointments of each appointment list in the date range chosen (today without one).</summary>
        private JArray AppointmentStatistic(JObject settings)
        {
            DateTime? from = null, to = null;
            var range = settings.SelectToken("FILTER.DATE_RANGES") as JArray;
            var first = range == null ? null : range.OfType<JObject>().FirstOrDefault();
            if (first != null)
            {
                from = data.ParseDate(first.Value<string>("FROM"));
                to = data.ParseDate(first.Value<string>("TO"));
            }
            from = from ?? data.Today;
            to = to ?? from;

            var lists = data.Array("appointmentLists").ToList();
            var counts = lists.Select(l => Occurrences(l, "APPOINTMENT", "APPOINTMENTLISTID", from, to).Count()).ToList();
            var chart = new JObject
            {
                ["TITLE"] = string.Format(CultureInfo.InvariantCulture, "Termine {0:dd.MM.yyyy} - {1:dd.MM.yyyy}", from, to),
                ["PRESENTERID"] = "chart",
                ["COLUMNTYPE"] = "Category",
                ["COLUMNS"] = new JArray(lists.Select(l => new JObject { ["HEADER"] = l.Value<string>("NAME") })),
                ["ROWS"] = new JArray(new JObject { ["HEADER"] = "Termine", ["DATA"] = new JArray(counts.Select(c => c.ToString(CultureInfo.InvariantCulture))) }),
            };
            var total = new JObject
            {
                ["TITLE"] = "Gesamt",
                ["PRESENTERID"] = "table",
                ["COLUMNTYPE"] = "Numeric",
                ["COLUMNS"] = new JArray(new JObject { ["HEADER"] = "Termine gesamt" }),
                ["ROWS"] = new JArray(new JObject { ["DATA"] = new JArray(counts.Sum().ToString(CultureInfo.InvariantCulture)) }),
            };
            return new JArray(chart, total);
        }

        #endregion
    }
}
