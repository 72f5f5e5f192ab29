/*
 * Describes how each sound report field is shown and edited, and counts the fields of each
 * section. SoundReportsFieldDictionary maps each SoundReportFields value to a SoundReportField
 * holding a label, placeholder, length limit, permitted characters and list options. GetFromField
 * looks up one entry. GetSectionCount splits the entries by comparing each key with Project. Two
 * small event argument types carry drive and sound report status results to handlers.
 */
using System;
using System.Collections.Generic;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.SoundReports
{
    /// <summary>
    /// How one sound report field is shown and edited.
    /// </summary>
    public class SoundReportField
    {
        /// <summary>
        /// In this document's table, list fields pass options and leave maxLength at 0 and the
        /// character set null. Text fields pass a length and a character set instead.
        /// </summary>
        public SoundReportField(string name, string placeHolder, int maxLength = 0, string allowedCharacterSet = null, string[] options = null)
        {
            Name = name;
            PlaceHolder = placeHolder;
            MaxLength = maxLength;
            AllowedCharacterSet = allowedCharacterSet;
            Options = options;
        }

        public string Name { get; }
        public string PlaceHolder { get; }
        public int MaxLength { get; }
        public string AllowedCharacterSet { get; }
        /// <summary>
        /// These are the choices of a list field; the value is null when the field was created
        /// without options.
        /// </summary>
        public string[] Options { get; }
    }

    /// <summary>
    /// The sound report fields: section 0 the report options, section 1 the report info kept in the recorder's lists.
    /// </summary>
    public class SoundReportsFieldDictionary
    {
        /// <summary>
        /// This is the base set that the text and email sets extend.
        /// </summary>
        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private const string TextCharacters = Letters + " _-.,:;'&()/#!?@+";
        private const string PhoneCharacters = "0123456789+-() .";
        private const string EmailCharacters = Letters + "@._-+";
        /// <summary>
        /// This is the length limit shared by the info text fields; EmailTarget uses 64 instead.
        /// </summary>
        private const int InfoLength = 31;

        /// <summary>
        /// Section membership comes from each key's enum value compared with Project, not from the
        /// order of these entries.
        /// </summary>
        private readonly Dictionary<SoundReportFields, SoundReportField> fields = new Dictionary<SoundReportFields, SoundReportField>
        {
            { SoundReportFields.TargetMedia, new SoundReportField("Target Media", "", options: new[] { "CF", "SD" }) },
            { SoundReportFields.EmailEnable, new SoundReportField("Email Report", "") },
            { SoundReportFields.EmailTarget, new SoundReportField("Email To", "name@example.com", 64, EmailCharacters) },
            { SoundReportFields.Project, new SoundReportField("Project", "Project name", InfoLength, TextCharacters) },
            { SoundReportFields.Producer, new SoundReportField("Producer", "Producer", InfoLength, TextCharacters) },
            { SoundReportFields.Director, new SoundReportField("Director", "Director", InfoLength, TextCharacters) },
            { SoundReportFields.Job, new SoundReportField("Job", "Job number", InfoLength, TextCharacters) },
            { SoundReportFields.Date, new SoundReportField("Date", "None") },
            { SoundReportFields.Location, new SoundReportField("Location", "Location", InfoLength, TextCharacters) },
            { SoundReportFields.SoundMixer, new SoundReportField("Sound Mixer", "Sound mixer", InfoLength, TextCharacters) },
            { SoundReportFields.Phone, new SoundReportField("Phone", "Phone number", InfoLength, PhoneCharacters) },
            { SoundReportFields.Email, new SoundReportField("Email", "name@example.com", InfoLength, EmailCharacters) },
            { SoundReportFields.Client, new SoundReportField("Client", "Client", InfoLength, TextCharacters) },
            { SoundReportFields.BoomOp, new SoundReportField("Boom Operator", "Boom operator", InfoLength, TextCharacters) },
            { SoundReportFields.ProdCo, new SoundReportField("Production Co.", "Production company", InfoLength, TextCharacters) },
            { SoundReportFields.ProdCoTel, new SoundReportField("Prod. Co. Phone", "Phone number", InfoLength, PhoneCharacters) },
            { SoundReportFields.Mics, new SoundReportField("Microphones", "Microphones", InfoLength, TextCharacters) },
            { SoundReportFields.Comments, new SoundReportField("Comments", "Comments", InfoLength, TextCharacters) },
            { SoundReportFields.Roll, new SoundReportField("Roll", "", options: new[] { "None", "Folder Name", "Date" }) },
            { SoundReportFields.Media, new SoundReportField("Media", "Media", InfoLength, TextCharacters) },
            { SoundReportFields.FileTypeCF, new SoundReportField("File Type CF", "", options: new[] { "None", "WAV Poly", "WAV Mono", "MP3" }) },
            { SoundReportFields.FileTypeSD, new SoundReportField("File Type SD", "", options: new[] { "None", "WAV Poly", "WAV Mono", "MP3" }) },
            { SoundReportFields.SampleRate, new SoundReportField("Sample Rate", "", options: new[] { "None", "44.1 kHz", "48 kHz", "48.048 kHz", "96 kHz", "192 kHz" }) },
            { SoundReportFields.FrameRate, new SoundReportField("Frame Rate", "", options: new[] { "None", "23.976", "24", "25", "29.97 ND", "29.97 DF", "30 ND", "30 DF" }) },
            { SoundReportFields.BitDepth, new SoundReportField("Bit Depth", "", options: new[] { "None", "16 bit", "24 bit", "32 bit" }) },
            { SoundReportFields.ToneLevel, new SoundReportField("Tone Level", "", options: new[] { "None", "-12 dBFS", "-18 dBFS", "-20 dBFS" }) },
        };

        /// <exception cref="KeyNotFoundException">for a value that is no field</exception>
        public SoundReportField GetFromField(SoundReportFields field)
        {
            // The indexer throws KeyNotFoundException for a value with no entry here.
            return fields[field];
        }

        /// <summary>
        /// Section 0 counts keys below Project, and any other section number counts the rest, so
        /// sections 1 and 5 give the same result. For example, if only the three entries listed
        /// before Project have lower enum values, section 0 counts 3 and section 1 counts 23 of the
        /// 26 entries.
        /// </summary>
        public int GetSectionCount(int section)
        {
            var count = 0;
            foreach (var field in fields.Keys)
                if ((section == 0) == (field < SoundReportFields.Project)) count++;
            return count;
        }
    }

    /// <summary>
    /// These arguments carry a single drive flag to handlers.
    /// </summary>
    public class RecievedDriveStatusArgs : EventArgs
    {
        public RecievedDriveStatusArgs(bool driveGood)
        {
            DriveGood = driveGood;
        }

        public bool DriveGood { get; }
    }

    /// <summary>
    /// These arguments carry the CLSoundReportStatus reported for a sound report creation.
    /// </summary>
    public class SoundReportStatusArgs : EventArgs
    {
        public SoundReportStatusArgs(CLSoundReportStatus result)
        {
            Result = result;
        }

        public CLSoundReportStatus Result { get; }
    }
}
