/*
 * Edits a TrzbaFilter held by a TrzbaFilterCmp component and reports filter changes and apply
 * requests to the host through events. The taxpayer, register, user and closed controls are
 * data-bound to that component. The unit combo and the two date pickers are copied to and from the
 * filter by hand: UpdateDates pushes filter dates into the pickers, and the ValueChanged and
 * TextChanged handlers write user edits back. The filter's PropertyChanged is turned into
 * EicChanged and JednotkaChanged. OnLoad must run before edits reach the filter, because it
 * attaches the picker and PropertyChanged handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Controls;
using VALVIVEX.Tools.UI.Common;
using ETrzby.Properties;

namespace ETrzby.UI.Trzba
    {
    internal class TrzbaFilterCtr : UserControl
        {
        private IContainer components;
        private RoundCornerPanel pnlMain;
        private ComboBox txtEic;
        private Label labEIC;
        private ComboBox txtAuthUser;
        private Label label3;
        private GroupBox gbDatumTrzby;
        private Panel pnlDatumy;
        private DateTimePicker datTrzbaDo;
        private Label label2;
        private DateTimePicker datTrzbaOd;
        private Label label1;
        private Label labDatumTrzby;
        /// <summary>
        /// Owns the edited filter through InternalObject and serves as the binding source for
        /// txtEic, txtPokladna, txtAuthUser and chbClosed.
        /// </summary>
        private TrzbaFilterCmp trzbaFilterCmp1;
        private ComboBox txtPokladna;
        private Label labPokladna;
        /// <summary>
        /// Not data-bound, unlike the other combos; txtJednotka_TextChanged parses its text into
        /// the filter.
        /// </summary>
        private ComboBox txtJednotka;
        private Label labJednotka;
        private Panel pnlBottom;
        private CheckBox chbClosed;
        private Panel pnlButtons;
        private Button btnFilterReset;
        private Button btLoad;
        private ToolTip toolTip1;
        private Button btDnes;
        private Button btTentoMesiac;

        public TrzbaFilterCtr()
            {
            InitializeComponent();
            }

        /// <summary>
        /// Shows or hides the load button; true matches a button's default visibility.
        /// </summary>
        [DefaultValue( true )]
        [Category( "Appearance" )]
        public bool RefreshButtonVisible
            {
            get { return btLoad.Visible; }
            set { btLoad.Visible = value; }
            }

        /// <summary>
        /// Hidden so the designer never serializes the filter object into InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public TrzbaFilter Filter
            {
            get { return trzbaFilterCmp1.InternalObject; }
            // Replacing the object updates bound controls through the component, but the unit text
            // and pickers are copied here by hand. PropertyChanged moves from the old object to the
            // new one once OnLoad has attached it; before that OnLoad attaches it.
            set
                {
                Filter.PropertyChanged -= this.Filter_PropertyChanged;
                trzbaFilterCmp1.InternalObject = value;
                this.txtJednotka.Text = Filter.id_jednotky.HasValue ? Filter.id_jednotky.Value.ToString() : string.Empty;
                this.UpdateDates();
                if ( this.Created )
                    {
                    Filter.PropertyChanged += new PropertyChangedEventHandler( this.Filter_PropertyChanged );
                    }
                }
            }

        /// <summary>
        /// The pickers are synced before their ValueChanged handlers are attached, so this first
        /// sync cannot write picker values back into the filter.
        /// </summary>
        protected override void OnLoad( EventArgs e )
            {
            base.OnLoad( e );
            this.txtJednotka.Text = Filter.id_jednotky.HasValue ? Filter.id_jednotky.Value.ToString() : string.Empty;
            this.UpdateDates();
            datTrzbaDo.ValueChanged += this.datTrzbydo_ValueChanged;
            datTrzbaOd.ValueChanged += this.datTrzbaOd_ValueChanged;
            Filter.PropertyChanged += new PropertyChangedEventHandler( this.Filter_PropertyChanged );
            }


        /// <summary>
        /// pnlMain stays disabled while the items are rebuilt, and the finally block re-enables it
        /// even if an Add throws. A null or empty array leaves the list empty.
        /// </summary>
        public void SetEicList( string[] eicList )
            {
            try
                {
                this.pnlMain.Enabled = false;
                this.txtEic.Items.Clear();
                if ( eicList != null && eicList.Length > 0 )
                    {
                    Array.ForEach( eicList, X => 
                        {
                        this.txtEic.Items.Add( X );
                        } );
                    }
                }
            finally
                {
                this.pnlMain.Enabled = true;
                }
            }

        public void SetAuthUserList( string[] authUserList )
            {
            try
                {
                this.pnlMain.Enabled = false;
                this.txtAuthUser.Items.Clear();
                if ( authUserList != null && authUserList.Length > 0 )
                    {
                    Array.ForEach( authUserList, X =>
                    {
                        this.txtAuthUser.Items.Add( X );
                    } );
                    }
                }
            finally
                {
                this.pnlMain.Enabled = true;
                }
            
            }

        /// <summary>
        /// Items are added as ints, so choosing one sets the text to its decimal form, which
        /// txtJednotka_TextChanged parses back into id_jednotky.
        /// </summary>
        public void SetJednotkaList( int[] idJednList )
            {
            try
                {
                this.pnlMain.Enabled = false;
                this.txtJednotka.Items.Clear();
                if ( idJednList != null && idJednList.Length > 0 )
                    {
                    Array.ForEach( idJednList, X =>
                    {
                        this.txtJednotka.Items.Add( X );
                    } );
                    }
                }
            finally
                {
                this.pnlMain.Enabled = true;
                }
            }

        public void SetPokladnaList( string[] idPoklList )
            {
            try
                {
                this.pnlMain.Enabled = false;
                this.txtPokladna.Items.Clear();
                if ( idPoklList != null && idPoklList.Length > 0 )
                    {
                    Array.ForEach( idPoklList, X =>
                    {
                        this.txtPokladna.Items.Add( X );
                    } );
                    }
                }
            finally
                {
                this.pnlMain.Enabled = true;
                }
            }

        /// <summary>
        /// A picker's checkbox mirrors whether the bound date has a value. On null only Checked
        /// changes, so the picker keeps showing its previous date unchecked.
        /// </summary>
        void UpdateDates()
            {
            // Checked before Value: Mono's picker stays unchecked when its Value is set (Windows' becomes checked), and
            // the ValueChanged handlers would then clear the date they are given
            DateTime? od = Filter.dat_trzby_od, @do = Filter.dat_trzby_do;
            datTrzbaOd.Checked = od.HasValue;
            if ( od.HasValue )
                {
                datTrzbaOd.Value = od.Value;
                }
            datTrzbaDo.Checked = @do.HasValue;
            if ( @do.HasValue )
                {
                datTrzbaDo.Value = @do.Value;
                }
            }

        public event EventHandler FilterApplyClick;
        /// <summary>
        /// Raised from the load button and, when the filter is dirty, from the reset button.
        /// </summary>
        private void OnFilterApplyClick()
            {
            if ( FilterApplyClick != null )
                {
                FilterApplyClick( this, EventArgs.Empty );
                }
            }

        public event EventHandler EicChanged;
        /// <summary>
        /// Raised when the filter reports a change to eic_popl.
        /// </summary>
        private void OnEicChanged()
            {
            EventHandler eh = this.EicChanged;
            if ( eh != null )
                eh( this, EventArgs.Empty );
            }

        public event EventHandler JednotkaChanged;
        private void OnJednotkaChanged()
            {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler eh = this.JednotkaChanged;
            if ( eh != null )
                eh( this, EventArgs.Empty );
            }


        /// <summary>
        /// An empty or null property name is ignored rather than treated as a change to every
        /// property. Exceptions thrown by EicChanged or JednotkaChanged subscribers are shown to
        /// the user and not passed back to the filter.
        /// </summary>
        void Filter_PropertyChanged( object sender, PropertyChangedEventArgs e )
            {
            if ( string.IsNullOrEmpty( e.PropertyName ) )
                {
                return;
                }
            try
                {
                switch ( e.PropertyName )
                    {
                    case "eic_popl":
                        this.OnEicChanged();
                        break;
                    case "id_jednotky":
                        this.OnJednotkaChanged();
                        break;
                    default:
                        break;
                    }
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Unchecking the picker clears the lower bound to null, and checking it stores the
        /// picker's current value.
        /// </summary>
        void datTrzbaOd_ValueChanged( object sender, EventArgs e )
            {
            try
                {
                if ( datTrzbaOd.Checked )
                    {
                    this.Filter.dat_trzby_od = datTrzbaOd.Value;
                    }
                else
                    {
                    this.Filter.dat_trzby_od = null;
                    }
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Works like datTrzbaOd_ValueChanged, but for the upper bound dat_trzby_do.
        /// </summary>
        void datTrzbydo_ValueChanged( object sender, EventArgs e )
            {
            try
                {
                if ( datTrzbaDo.Checked )
                    {
                    this.Filter.dat_trzby_do = datTrzbaDo.Value;
                    }
                else
                    {
                    this.Filter.dat_trzby_do = null;
                    }
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Clear resets the filter; the boxes and pickers then show it again: the bound boxes are
        /// refreshed from the component (Mono's binding passes a change of the bound object on to
        /// the boxes only while one is being edited), the unit box and the pickers are set by hand.
        /// An apply is requested only when the filter reports itself dirty.
        /// </summary>
        private void btnFilterReset_Click( object sender, EventArgs e )
            {
            try
                {
                Filter.Clear();
                ( (CurrencyManager)this.BindingContext[this.trzbaFilterCmp1] ).Refresh();
                this.txtJednotka.Text = string.Empty;
                this.UpdateDates();
                if ( this.Filter.Dirty )
                    {
                    this.OnFilterApplyClick();
                    }
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Any exception from a FilterApplyClick subscriber ends here and is shown to the user.
        /// </summary>
        private void btLoad_Click( object sender, EventArgs e )
            {
            try
                {
                this.OnFilterApplyClick();
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Any text that is not a whole int becomes null, so "42" gives 42 while "", "4x" or
        /// "99999999999" (too large for int) give null. The initial -1 is always overwritten by
        /// TryParse.
        /// </summary>
        private void txtJednotka_TextChanged( object sender, EventArgs e )
            {
            try
                {
                int value = -1;
                if ( int.TryParse( txtJednotka.Text, out value ) )
                    {
                    this.Filter.id_jednotky = value;
                    }
                else
                    {
                    this.Filter.id_jednotky = null;
                    }
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// Both bounds are set to today at midnight. UpdateDates then shows them in the pickers.
        /// </summary>
        private void btDnes_Click( object sender, EventArgs e )
            {
            try
                {
                Filter.dat_trzby_od = DateTime.Today.Date;
                Filter.dat_trzby_do = DateTime.Today.Date;
                this.UpdateDates();
                } 
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// The last day is found by moving from the first of the month one month ahead and one day
        /// back. In February of a leap year, the 1st plus a month is 1 March, and one day back is
        /// the 29th. This works for any month length.
        /// </summary>
        private void btTentoMesiac_Click( object sender, EventArgs e )
            {
            try
                {
                Filter.dat_trzby_od = new DateTime( DateTime.Today.Year, DateTime.Today.Month, 1 );
                Filter.dat_trzby_do = Filter.dat_trzby_od.Value.AddMonths( 1 ).AddDays( -1 );
                this.UpdateDates();
                }
            catch ( Exception ex )
                {
                BaseFormTemplate<FakeGuiParams>.ShowError( this, ex );
                }
            }

        /// <summary>
        /// components owns toolTip1, so disposing it releases the tooltip along with the control.
        /// </summary>
        protected override void Dispose( bool disposing )
            {
            if ( disposing && ( components != null ) )
                {
                components.Dispose();
                }
            base.Dispose( disposing );
            }

        /// <summary>
        /// Controls docked Top are laid out from the last one added, so labEIC, added last to
        /// pnlMain, sits at the top and pnlBottom at the bottom. chbClosed binds CheckState with
        /// ThreeState on, so it can hold checked, unchecked and indeterminate.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new Container();
            this.toolTip1 = new ToolTip( this.components );
            this.btnFilterReset = new Button();
            this.btLoad = new Button();
            this.btDnes = new Button();
            this.btTentoMesiac = new Button();
            this.pnlMain = new RoundCornerPanel();
            this.pnlBottom = new Panel();
            this.chbClosed = new CheckBox();
            this.trzbaFilterCmp1 = new TrzbaFilterCmp();
            this.pnlButtons = new Panel();
            this.gbDatumTrzby = new GroupBox();
            this.pnlDatumy = new Panel();
            this.datTrzbaDo = new DateTimePicker();
            this.label2 = new Label();
            this.datTrzbaOd = new DateTimePicker();
            this.label1 = new Label();
            this.labDatumTrzby = new Label();
            this.txtAuthUser = new ComboBox();
            this.label3 = new Label();
            this.txtPokladna = new ComboBox();
            this.labPokladna = new Label();
            this.txtJednotka = new ComboBox();
            this.labJednotka = new Label();
            this.txtEic = new ComboBox();
            this.labEIC = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.gbDatumTrzby.SuspendLayout();
            this.pnlDatumy.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnFilterReset
            // 
            this.btnFilterReset.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnFilterReset.BackColor = Color.White;
            this.btnFilterReset.BackgroundImageLayout = ImageLayout.Center;
            this.btnFilterReset.Font = new Font( "Microsoft Sans Serif", 8F, FontStyle.Bold );
            this.btnFilterReset.ForeColor = Color.FromArgb( 20, 61, 90 );
            this.btnFilterReset.Image = Resources.FilterReset;
            this.btnFilterReset.Location = new Point( 33, 4 );
            this.btnFilterReset.Name = "btnFilterReset";
            this.btnFilterReset.Size = new Size( 29, 24 );
            this.btnFilterReset.TabIndex = 1;
            this.toolTip1.SetToolTip( this.btnFilterReset, "Smazat filtrační podmínku." );
            this.btnFilterReset.UseVisualStyleBackColor = false;
            this.btnFilterReset.Click += new EventHandler( this.btnFilterReset_Click );
            // 
            // btLoad
            // 
            this.btLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btLoad.BackColor = Color.White;
            this.btLoad.BackgroundImageLayout = ImageLayout.Center;
            this.btLoad.Font = new Font( "Microsoft Sans Serif", 8F, FontStyle.Bold );
            this.btLoad.ForeColor = Color.FromArgb( 20, 61, 90 );
            this.btLoad.Image = Resources.Refresh;
            this.btLoad.Location = new Point( 3, 4 );
            this.btLoad.Name = "btLoad";
            this.btLoad.Size = new Size( 29, 24 );
            this.btLoad.TabIndex = 0;
            this.toolTip1.SetToolTip( this.btLoad, "Načíst data." );
            this.btLoad.UseVisualStyleBackColor = false;
            this.btLoad.Click += new EventHandler( this.btLoad_Click );
            // 
            // btDnes
            // 
            this.btDnes.AutoEllipsis = true;
            this.btDnes.BackColor = Color.White;
            this.btDnes.BackgroundImageLayout = ImageLayout.Center;
            this.btDnes.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.btDnes.ForeColor = Color.SteelBlue;
            this.btDnes.Location = new Point( 10, 88 );
            this.btDnes.Name = "btDnes";
            this.btDnes.Size = new Size( 55, 24 );
            this.btDnes.TabIndex = 4;
            this.btDnes.Text = "Dnes";
            this.toolTip1.SetToolTip( this.btDnes, "Nastav filtrační podmínku pro dnešní den." );
            this.btDnes.UseVisualStyleBackColor = false;
            this.btDnes.Click += new EventHandler( this.btDnes_Click );
            // 
            // btTentoMesiac
            // 
            this.btTentoMesiac.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.btTentoMesiac.AutoEllipsis = true;
            this.btTentoMesiac.BackColor = Color.White;
            this.btTentoMesiac.BackgroundImageLayout = ImageLayout.Center;
            this.btTentoMesiac.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.btTentoMesiac.ForeColor = Color.SteelBlue;
            this.btTentoMesiac.Location = new Point( 71, 88 );
            this.btTentoMesiac.Name = "btTentoMesiac";
            this.btTentoMesiac.Size = new Size( 89, 24 );
            this.btTentoMesiac.TabIndex = 5;
            this.btTentoMesiac.Text = "Tento měsíc";
            this.toolTip1.SetToolTip( this.btTentoMesiac, "Nastav filtrační podmínku pro aktuální měsíc." );
            this.btTentoMesiac.UseVisualStyleBackColor = false;
            this.btTentoMesiac.Click += new EventHandler( this.btTentoMesiac_Click );
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = Color.White;
            this.pnlMain.BorderColor = Color.SteelBlue;
            this.pnlMain.Controls.Add( this.pnlBottom );
            this.pnlMain.Controls.Add( this.gbDatumTrzby );
            this.pnlMain.Controls.Add( this.txtAuthUser );
            this.pnlMain.Controls.Add( this.label3 );
            this.pnlMain.Controls.Add( this.txtPokladna );
            this.pnlMain.Controls.Add( this.labPokladna );
            this.pnlMain.Controls.Add( this.txtJednotka );
            this.pnlMain.Controls.Add( this.labJednotka );
            this.pnlMain.Controls.Add( this.txtEic );
            this.pnlMain.Controls.Add( this.labEIC );
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point( 1, 1 );
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding( 20, 10, 20, 10 );
            this.pnlMain.Size = new Size( 216, 387 );
            this.pnlMain.TabIndex = 0;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add( this.chbClosed );
            this.pnlBottom.Controls.Add( this.pnlButtons );
            this.pnlBottom.Dock = DockStyle.Top;
            this.pnlBottom.Location = new Point( 20, 338 );
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new Size( 176, 32 );
            this.pnlBottom.TabIndex = 10;
            // 
            // chbClosed
            // 
            this.chbClosed.AutoEllipsis = true;
            var closedBinding = new Binding( "CheckState", this.trzbaFilterCmp1, "Closed", true );
            // bool? <-> CheckState spelled out: Mono's Binding does not convert between them as .NET's does
            closedBinding.Format += ( s, e ) => { if ( e.DesiredType == typeof( CheckState ) ) e.Value = e.Value is bool b ? ( b ? CheckState.Checked : CheckState.Unchecked ) : CheckState.Indeterminate; };
            closedBinding.Parse += ( s, e ) => { if ( e.Value is CheckState c ) e.Value = c == CheckState.Indeterminate ? (bool?)null : c == CheckState.Checked; };
            this.chbClosed.DataBindings.Add( closedBinding );
            this.chbClosed.Dock = DockStyle.Fill;
            this.chbClosed.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold );
            this.chbClosed.ForeColor = Color.SteelBlue;
            this.chbClosed.Location = new Point( 0, 0 );
            this.chbClosed.Name = "chbClosed";
            this.chbClosed.Padding = new Padding( 3, 0, 0, 0 );
            this.chbClosed.Size = new Size( 111, 32 );
            this.chbClosed.TabIndex = 0;
            this.chbClosed.Text = "Uzavřeno";
            this.chbClosed.ThreeState = true;
            this.chbClosed.UseVisualStyleBackColor = true;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add( this.btnFilterReset );
            this.pnlButtons.Controls.Add( this.btLoad );
            this.pnlButtons.Dock = DockStyle.Right;
            this.pnlButtons.Location = new Point( 111, 0 );
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size( 65, 32 );
            this.pnlButtons.TabIndex = 1;
            // 
            // gbDatumTrzby
            // 
            this.gbDatumTrzby.AutoSize = true;
            this.gbDatumTrzby.Controls.Add( this.pnlDatumy );
            this.gbDatumTrzby.Controls.Add( this.labDatumTrzby );
            this.gbDatumTrzby.Dock = DockStyle.Top;
            this.gbDatumTrzby.Location = new Point( 20, 182 );
            this.gbDatumTrzby.Name = "gbDatumTrzby";
            this.gbDatumTrzby.Padding = new Padding( 3, 0, 3, 3 );
            this.gbDatumTrzby.Size = new Size( 176, 156 );
            this.gbDatumTrzby.TabIndex = 8;
            this.gbDatumTrzby.TabStop = false;
            // 
            // pnlDatumy
            // 
            this.pnlDatumy.AutoSize = true;
            this.pnlDatumy.Controls.Add( this.datTrzbaDo );
            this.pnlDatumy.Controls.Add( this.btDnes );
            this.pnlDatumy.Controls.Add( this.btTentoMesiac );
            this.pnlDatumy.Controls.Add( this.label2 );
            this.pnlDatumy.Controls.Add( this.datTrzbaOd );
            this.pnlDatumy.Controls.Add( this.label1 );
            this.pnlDatumy.Dock = DockStyle.Top;
            this.pnlDatumy.Location = new Point( 3, 33 );
            this.pnlDatumy.Name = "pnlDatumy";
            this.pnlDatumy.Padding = new Padding( 10, 3, 10, 5 );
            this.pnlDatumy.Size = new Size( 170, 120 );
            this.pnlDatumy.TabIndex = 1;
            // 
            // datTrzbaDo
            // 
            this.datTrzbaDo.Dock = DockStyle.Top;
            this.datTrzbaDo.Format = DateTimePickerFormat.Short;
            this.datTrzbaDo.Location = new Point( 10, 60 );
            this.datTrzbaDo.Name = "datTrzbaDo";
            this.datTrzbaDo.ShowCheckBox = true;
            this.datTrzbaDo.Size = new Size( 150, 20 );
            this.datTrzbaDo.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Dock = DockStyle.Top;
            this.label2.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.label2.ForeColor = Color.SteelBlue;
            this.label2.Location = new Point( 10, 38 );
            this.label2.Name = "label2";
            this.label2.Size = new Size( 150, 22 );
            this.label2.TabIndex = 2;
            this.label2.Text = "Do";
            this.label2.TextAlign = ContentAlignment.BottomLeft;
            // 
            // datTrzbaOd
            // 
            this.datTrzbaOd.Dock = DockStyle.Top;
            this.datTrzbaOd.Format = DateTimePickerFormat.Short;
            this.datTrzbaOd.Location = new Point( 10, 18 );
            this.datTrzbaOd.Name = "datTrzbaOd";
            this.datTrzbaOd.ShowCheckBox = true;
            this.datTrzbaOd.Size = new Size( 150, 20 );
            this.datTrzbaOd.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.label1.ForeColor = Color.SteelBlue;
            this.label1.Location = new Point( 10, 3 );
            this.label1.Name = "label1";
            this.label1.Size = new Size( 150, 15 );
            this.label1.TabIndex = 0;
            this.label1.Text = "Od";
            this.label1.TextAlign = ContentAlignment.BottomLeft;
            // 
            // labDatumTrzby
            // 
            this.labDatumTrzby.AutoEllipsis = true;
            this.labDatumTrzby.Dock = DockStyle.Top;
            this.labDatumTrzby.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold );
            this.labDatumTrzby.ForeColor = Color.SteelBlue;
            this.labDatumTrzby.Location = new Point( 3, 13 );
            this.labDatumTrzby.Name = "labDatumTrzby";
            this.labDatumTrzby.Size = new Size( 170, 20 );
            this.labDatumTrzby.TabIndex = 0;
            this.labDatumTrzby.Text = "Datum tržby";
            // 
            // txtAuthUser
            // 
            this.txtAuthUser.DataBindings.Add( new Binding( "Text", this.trzbaFilterCmp1, "AuthUser", true ) );
            this.txtAuthUser.Dock = DockStyle.Top;
            this.txtAuthUser.Location = new Point( 20, 161 );
            this.txtAuthUser.MaxLength = 100;
            this.txtAuthUser.Name = "txtAuthUser";
            this.txtAuthUser.Size = new Size( 176, 21 );
            this.txtAuthUser.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Dock = DockStyle.Top;
            this.label3.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.label3.ForeColor = Color.SteelBlue;
            this.label3.Location = new Point( 20, 139 );
            this.label3.Name = "label3";
            this.label3.Size = new Size( 176, 22 );
            this.label3.TabIndex = 6;
            this.label3.Text = "Uživatel";
            this.label3.TextAlign = ContentAlignment.BottomLeft;
            // 
            // txtPokladna
            // 
            this.txtPokladna.DataBindings.Add( new Binding( "Text", this.trzbaFilterCmp1, "id_pokl", true ) );
            this.txtPokladna.Dock = DockStyle.Top;
            this.txtPokladna.Location = new Point( 20, 118 );
            this.txtPokladna.MaxLength = 50;
            this.txtPokladna.Name = "txtPokladna";
            this.txtPokladna.Size = new Size( 176, 21 );
            this.txtPokladna.TabIndex = 5;
            // 
            // labPokladna
            // 
            this.labPokladna.Dock = DockStyle.Top;
            this.labPokladna.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.labPokladna.ForeColor = Color.SteelBlue;
            this.labPokladna.Location = new Point( 20, 96 );
            this.labPokladna.Name = "labPokladna";
            this.labPokladna.Size = new Size( 176, 22 );
            this.labPokladna.TabIndex = 4;
            this.labPokladna.Text = "Pokladna";
            this.labPokladna.TextAlign = ContentAlignment.BottomLeft;
            // 
            // txtJednotka
            // 
            this.txtJednotka.Dock = DockStyle.Top;
            this.txtJednotka.Location = new Point( 20, 75 );
            this.txtJednotka.MaxLength = 10;
            this.txtJednotka.Name = "txtJednotka";
            this.txtJednotka.Size = new Size( 176, 21 );
            this.txtJednotka.TabIndex = 3;
            this.txtJednotka.TextChanged += new EventHandler( this.txtJednotka_TextChanged );
            // 
            // labJednotka
            // 
            this.labJednotka.Dock = DockStyle.Top;
            this.labJednotka.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.labJednotka.ForeColor = Color.SteelBlue;
            this.labJednotka.Location = new Point( 20, 53 );
            this.labJednotka.Name = "labJednotka";
            this.labJednotka.Size = new Size( 176, 22 );
            this.labJednotka.TabIndex = 2;
            this.labJednotka.Text = "Evidenční jednotka";
            this.labJednotka.TextAlign = ContentAlignment.BottomLeft;
            // 
            // txtEic
            // 
            this.txtEic.DataBindings.Add( new Binding( "Text", this.trzbaFilterCmp1, "eic_popl", true ) );
            this.txtEic.Dock = DockStyle.Top;
            this.txtEic.Location = new Point( 20, 32 );
            this.txtEic.MaxLength = 12;
            this.txtEic.Name = "txtEic";
            this.txtEic.Size = new Size( 176, 21 );
            this.txtEic.TabIndex = 1;
            // 
            // labEIC
            // 
            this.labEIC.Dock = DockStyle.Top;
            this.labEIC.Font = new Font( "Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.labEIC.ForeColor = Color.SteelBlue;
            this.labEIC.Location = new Point( 20, 10 );
            this.labEIC.Name = "labEIC";
            this.labEIC.Size = new Size( 176, 22 );
            this.labEIC.TabIndex = 0;
            this.labEIC.Text = "EIČ poplatníka";
            this.labEIC.TextAlign = ContentAlignment.BottomLeft;
            // 
            // TrzbaFilterCtr
            // 
            this.AutoScaleDimensions = new SizeF( 96F, 96F );
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Transparent;
            this.Controls.Add( this.pnlMain );
            this.Name = "TrzbaFilterCtr";
            this.Padding = new Padding( 1 );
            this.Size = new Size( 218, 389 );
            this.pnlMain.ResumeLayout( false );
            this.pnlMain.PerformLayout();
            this.pnlBottom.ResumeLayout( false );
            this.pnlButtons.ResumeLayout( false );
            this.gbDatumTrzby.ResumeLayout( false );
            this.gbDatumTrzby.PerformLayout();
            this.pnlDatumy.ResumeLayout( false );
            this.ResumeLayout( false );
            }
        }
    }
