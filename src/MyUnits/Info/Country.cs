/*
 * Country is a bindable record of country reference data, mostly strings, in which only Checked
 * raises change notifications. InfoCountry holds a list of Country and writes or reads any object
 * to and from an isolated storage file through SharpSerializer. LoadInitialInfoData sets
 * IsDataLoaded to true when info.xml is absent and otherwise leaves the flag unchanged.
 * loadDataFromXML returns null for a missing file, and callers must cast whatever it returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Polenter.Serialization;

namespace MyUnits.Info
{
    public class Country : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field of Checked, the only property whose changes notify bound views.
        /// </summary>
        private bool _checked;


        public string Name { get; set; }
        public string Continent { get; set; }
        public string Capital { get; set; }
        
        public string Flag { get; set; }
        public string FormOfGovernment { get; set; }
        
        public string Currency { get; set; }
        public string CurrencySym { get; set; }
        public string CurrencyName { get; set; }
        
        public string Language { get; set; }
        public string Population { get; set; }
        public string Gdp { get; set; }
        public string Area { get; set; }
        public decimal HumanDevelIndex { get; set; }
        
        
        public string CallingCode { get; set; }
        public string CoordinatesDegree { get; set; }
        public string GPSCapital { get; set; }
        public string TimeZone { get; set; }
        public string Iso3166 { get; set; }
        
        
        public string SpeedLimit1 { get; set; }
        public string SpeedLimit2 { get; set; }
        public string SpeedLimit3 { get; set; }

        public string CardDriveSide { get; set; }
        public string UnitSystem { get; set; }
        public string VisaEntry { get; set; }
        
        public string Electricity { get; set; }
        public string ElectricityHz { get; set; }
        public string ElectricityPic { get; set; }
        public string Plug { get; set; }
        public string ClimateZone { get; set; }
        
        public string ExternalLink { get; set; }
        public string Note { get; set; }
        
        public string NotUsed { get; set; }
        
        public string DST { get; set; }
        public string DSTStart { get; set; }
        public string DSTEnd { get; set; }
        public string ItemType { get; set; }
        
        public bool InitialData { get; set; }

        public Boolean ComesAfterPurchase { get; set; }

        public Boolean Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                RaisePropertyChanged("Checked");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The "" default would name no single property, which bindings take to mean that every
        /// property changed.
        /// </summary>
        private void RaisePropertyChanged(string caller = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
        }
    }




    public class InfoCountry
    {

        public InfoCountry()
        {
            // Created here and never reassigned, since the setter is private, so CountryItems is
            // not null.
            this.CountryItems = new List<Country>();

        }


        public bool IsDataLoaded
        {
            get;
            private set;
        }

        public List<Country> CountryItems
        {
            get;
            private set;
        }


        public void LoadInitialInfoData()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists("info.xml"))
                {
                    this.fillInitialInfoData();
                }
            }
        }

        private void fillInitialInfoData()
        {
            IsDataLoaded = true;
        }


        public void saveDataToXML(Object data, string filename)
        {
            SharpSerializer serializer = new SharpSerializer();
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {

                // FileMode.Create replaces any existing file with that name.
                using (IsolatedStorageFileStream stream = myIsolatedStorage.OpenFile(filename, FileMode.Create))
                {
                    serializer.Serialize(data, stream);
                }
            }
        }

        public Object loadDataFromXML(string filename)
        {
            SharpSerializer serializer = new SharpSerializer();
            Object data;

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(filename))
                {
                    using (IsolatedStorageFileStream stream = store.OpenFile(filename, FileMode.Open, FileAccess.ReadWrite))
                    {
                        data = serializer.Deserialize(stream);
                    }
                }
                else
                {
                    // A missing file gives null rather than an exception.
                    return null;
                }
            }
            return data;
        }
    }
}
