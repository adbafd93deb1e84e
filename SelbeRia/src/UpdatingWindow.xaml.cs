/*
 * Shows a modal firmware-update dialog for one amplifier. The constructor runs CheckUpdate
 * synchronously: it downloads an XML list of releases from the update server, compares the entry
 * for this model with the device's version and, when a newer version is listed, downloads that
 * firmware file into Buffer. The result sets the header and text to a connection error, a server
 * error, an offer or an up-to-date message, and the Update button is shown only for an offer.
 * Update passes Buffer to UpdateData subscribers and closes the dialog; Cancel clears Buffer and
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Threading;
using SollaRa.Audio.Components;

namespace SelbeRia
{
    /// <summary>
    /// Interaction logic for UpdatingWindow.xaml
    /// </summary>
    public partial class UpdatingWindow : Window
    {
        /// <summary>
        /// Holds the model name as it appears in the release list; models other than the two named
        /// keep "Model" and are matched against the list as is.
        /// </summary>
        string StringModel = "Model";
        string StringVersion = "0.0";
        string NewVersion = "0.0";
        public byte[] Buffer;
        Boolean ConnectionError = false;
        Boolean ServerError = false;
        string FileUpdate;
        /// <summary>
        /// Holds the version as tens and units, so 13 stands for V1.3.
        /// </summary>
        int DevVersion;

        public UpdatingWindow(ModelType model, int version)
        {
            InitializeComponent();
            DevVersion = version;
            if (model == ModelType.CA4_600D)
            {
                StringModel = "CA4-600D";
            }
            else if (model == ModelType.CA4_800D)
            {
                StringModel = "CA4-800D";
            }
            // 13 becomes "1.3" and 7 becomes "0.7".
            StringVersion = (DevVersion / 10).ToString() + "." + (DevVersion % 10).ToString();
            TextBlock_Model.Text = StringModel + " V" + StringVersion;
            ButtonUpdate.Visibility = Visibility.Hidden;
            // The network calls finish before the window is first shown, so a slow server delays
            // the dialog.
            CheckUpdate(); 
            if (ConnectionError)
            {
                TextBlock_Header.Text = "Connection error!";
                TextBlock_Model.Text = "Сheck internet connection.";
            }
            else
            {
                if (ServerError)
                {
                    TextBlock_Header.Text = "Server error!";
                    TextBlock_Model.Text = "Сontact the administrator.";
                }
                else
                {
                    if (FileUpdate != null)
                    {
                        ButtonUpdate.Visibility = Visibility.Visible;
                        TextBlock_Header.Text = "New updates available:";
                        TextBlock_Model.Text = StringModel + " V" + NewVersion;
                    }
                    else
                    {
                        TextBlock_Header.Text = "Your device firmware is up to date.";
                        TextBlock_Model.Text = StringModel + " V" + StringVersion;
                    }
                }
            }
        }

        public event Action<byte[]> UpdateData;
        /// <summary>
        /// Subscribers receive Buffer; nothing happens when none are attached.
        /// </summary>
        protected void OnUpdateData()
        {
            if (this.UpdateData != null)
            {
                this.UpdateData(this.Buffer);
            }
        }

        void CheckUpdate()
        {
            try
            {
                Buffer = null;
                // Stays true until the list has been fetched and parsed, so the catch block can
                // tell a failure to reach or read the list (a connection error) from a later
                // failure (a server error).
                ConnectionError = true;
                System.Net.WebResponse webResponse = null;
                System.Net.WebRequest webRequest = null;
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<DeviceUpdate>));
                webRequest = WebRequest.Create("http://updates.example/DOCz/update/CA/ListUpdater_CA.xml");
                webResponse = webRequest.GetResponse();
                
                StreamReader sr = new StreamReader(webResponse.GetResponseStream());

                List<DeviceUpdate> updateList = (List<DeviceUpdate>)xmlSerializer.Deserialize(sr);
                sr.Close();
                ConnectionError = false;
                int version;
                // Every entry for this model is checked, and each one overwrites the results of
                // earlier ones; a listed version below the device's counts as a server error.
                foreach (DeviceUpdate item in updateList)
                {
                    if (item.Model == StringModel)
                    {
                        // Only the characters at index 0 and 2 are read, so "1.4" gives 14.
                        version = ((int)Char.GetNumericValue(item.Version[0])) * 10 + ((int)Char.GetNumericValue(item.Version[2]));
                        if (version == DevVersion)
                        {
                            ServerError = false;
                            FileUpdate = null;
                        }
                        else if (version > DevVersion)
                        {
                            ServerError = false;
                            FileUpdate = item.FileUpdater;
                            NewVersion = item.Version;
                        }
                        else
                        {
                            ServerError = true;
                        }
                    }
                }
                // A firmware file is fetched only when a newer version was found and no server
                // error was set.
                if ((!ServerError) && (FileUpdate != null))
                {
                    Stream stream = null;
                    int bytes_read = 0;
                    int count = 0;
                    webRequest = WebRequest.Create("http://updates.example/DOCz/update/CA/" + FileUpdate);
                    if (webRequest != null)
                    {
                        webResponse = webRequest.GetResponse();
                        if (webResponse != null)
                        {
                           
                           
                            stream = webResponse.GetResponseStream();
                            // The length may be unknown (-1), so the bytes are gathered as they come.
                            MemoryStream received = new MemoryStream();
                            bytes_read = 0;
                            byte[] tmpBuffer = new byte[1024];
                            count = 0;
                            do
                            {
                                bytes_read = stream.Read(tmpBuffer, 0, tmpBuffer.Length);
                                received.Write(tmpBuffer, 0, bytes_read);
                                count += bytes_read;
                            }
                            while (bytes_read > 0);
                            // A download cut short of its announced length is no firmware to offer.
                            if (webResponse.ContentLength >= 0 && count != webResponse.ContentLength)
                            {
                                throw new IOException("Incomplete firmware download");
                            }
                            // Buffer is set only after the whole file has arrived; any exception
                            // before this point leaves it null.
                            Buffer = received.ToArray();
                            webResponse.Close();
                        }
                    }
                }
                ConnectionError = false;                
            }
            catch
            {
                // A failure before parsing finished leaves ConnectionError true; a later failure
                // is reported as a server error.
                if (!ConnectionError)
                {
                    ServerError = true;
                }
            }
        }

        #region Click Events
        /// <summary>
        /// With no downloaded file the click is ignored and the dialog stays open.
        /// </summary>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (Buffer != null)
            {
                this.OnUpdateData();
                this.Close();
            }
        }

        /// <summary>
        /// With Buffer null, UpdateData is never raised, so the caller receives no image.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {    
            Buffer = null;
            this.Close();
        }
        #endregion
    }
}
