namespace beltenix.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// List item with a little bit template
    /// </summary>
    public class SelectableData<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// IsSelected, CanSelect, BackgroundOpacity and IsSelected's siblings all go through
        /// SetValue, so only these four properties notify the screen.
        /// </summary>
        private bool isSelected;
        private string iconName;
        /// <summary>
        /// Items start selectable and fully opaque (opacity 1) until the screen changes them.
        /// </summary>
        private bool canSelect = true;
        /// <summary>
        /// Opacity of background right now 
        /// Used when user can change color but need stay current
        /// </summary>
        private double backgroundOpacity = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableData{T}"/> class.
        /// </summary>
        public SelectableData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableData{T}"/> class.
        /// </summary>
        /// <param name="data">Current object</param>
        public SelectableData(T data)
        {
            // Data raises no PropertyChanged, so replacing it later does not refresh bound views.
            this.Data = data;
        }

        /// <summary>
        /// Flag to know if data is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.SetValue(ref this.isSelected, value);
            }
        }

        /// <summary>
        /// Flag to know if data already selected other item in the list
        /// And can't still select only one item 
        /// </summary>
        public bool CanSelect
        {
            get
            {
                return this.canSelect;
            }

            set
            {
                this.SetValue(ref this.canSelect, value);
            }
        }

        /// <summary>
        /// Opacity of background right now 
        /// Used when user can change color but need stay current
        /// </summary>
        public double BackgroundOpacity
        {
            get
            {
                return this.backgroundOpacity;
            }

            set
            {
                this.SetValue(ref this.backgroundOpacity, value);
            }
        }

        /// <summary>
        /// Icon image name
        /// </summary>
        public string IconName
        {
            get
            {
                return this.iconName;
            }

            set
            {
                this.SetValue(ref this.iconName, value);
            }
        }

        /// <summary>
        ///  Gets or sets the data
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// Set new value in object
        /// </summary>
        /// <typeparam name="V">Type</typeparam>
        /// <param name="storage">Storage</param>
        /// <param name="value">New value</param>
        /// <param name="propertyName">Name need auto null</param>
        /// <returns>True of false</returns>
        protected bool SetValue<V>(ref V storage, V value, [CallerMemberName] string propertyName = null)
        {
            // Uses the default equality comparer for V, so assigning an equal value raises no
            // event and returns false. For double, NaN counts as equal to NaN here.
            if (EqualityComparer<V>.Default.Equals(storage, value))
            {
                return false;
            }

            // Storage is updated before notifying so handlers read the new value.
            storage = value;
            // CallerMemberName fills the name of the calling property; a call from the IsSelected
            // setter passes "IsSelected".
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Change property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
