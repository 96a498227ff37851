/*
 * Edits, previews and saves where a printed stamp goes on the page and what it says. The stamp
 * serves one purpose string, fixed in the constructor; the code knows notary, certified copy, tax
 * document and corporate seal. The constructor builds the controls first, then LoadSettings fills
 * them from the settings repository under keys that SettingKey rewrites per purpose, so each
 * purpose keeps its own saved defaults. The purpose also picks the field labels, default text,
 * default sizes and preview caption. A to-scale page preview lets the user drag the stamp, writing
 * the new position back into the inch fields. Save Defaults writes the fields back, and Preview /
 * Print hands a NotaryStampData snapshot to NotaryStampPrinter.
 */
using System.Drawing.Drawing2D;

namespace TalneFen;

public sealed class frmNotaryStamp : Form
{
    /// <summary>
    /// Setting keys for the notary purpose; SettingKey swaps the "NotaryStamp." prefix for
    /// "&lt;purpose&gt;Stamp." on any other purpose, so one set of names serves every purpose.
    /// </summary>
    private const string NotaryNameKey = "NotaryStamp.NotaryName";
    private const string JurisdictionKey = "NotaryStamp.Jurisdiction";
    private const string CommissionNumberKey = "NotaryStamp.CommissionNumber";
    private const string CountyKey = "NotaryStamp.County";
    private const string StateKey = "NotaryStamp.State";
    private const string LeftKey = "NotaryStamp.LeftInches";
    private const string TopKey = "NotaryStamp.TopInches";
    private const string WidthKey = "NotaryStamp.WidthInches";
    private const string HeightKey = "NotaryStamp.HeightInches";
    private const string RotationKey = "NotaryStamp.RotationDegrees";
    private const string StampStyleKey = "NotaryStamp.StampStyle";
    private const string StampColorKey = "NotaryStamp.StampColor";
    private const string StampLogoSourceKey = "NotaryStamp.StampLogoSource";
    private const string StampLogoPathKey = "NotaryStamp.StampLogoPath";
    /// <summary>
    /// Purpose names; most checks compare them ignoring case, while the switch expressions that
    /// pick labels, titles and defaults match them exactly.
    /// </summary>
    private const string PurposeNotary = "Notary";
    private const string PurposeCertifiedCopy = "CertifiedCopy";
    private const string PurposeTaxDocument = "TaxDocument";
    private const string PurposeCorporateSeal = "CorporateSeal";
    /// <summary>
    /// Fixed width and height for a notary round seal; ForceNotarySealDiameter writes it over
    /// whatever the size fields hold.
    /// </summary>
    private const decimal NotarySealDiameterInches = 1.50m;
    /// <summary>
    /// Page size in inches that ClampStampToPage uses to keep the stamp inside an 8.5 × 11 page.
    /// </summary>
    private const decimal PageWidthInches = 8.5m;
    private const decimal PageHeightInches = 11.0m;

    private readonly CustomerSettingsRepository settingsRepository = new();
    /// <summary>
    /// Set once in the constructor and never blank; it selects labels, defaults and the settings
    /// key prefix.
    /// </summary>
    private readonly string stampPurpose;
    private readonly ComboBox cmbStampStyle = new();
    private readonly TextBox txtNotaryName = new();
    private readonly TextBox txtJurisdiction = new();
    private readonly TextBox txtCommissionNumber = new();
    private readonly ComboBox cmbCorporateOrganizationType = new();
    private readonly DateTimePicker dtpCommissionExpires = new();
    private readonly TextBox txtCounty = new();
    private readonly TextBox txtState = new();
    private readonly DateTimePicker dtpStampDate = new();
    private readonly NumericUpDown nudLeft = new();
    private readonly NumericUpDown nudTop = new();
    private readonly NumericUpDown nudWidth = new();
    private readonly NumericUpDown nudHeight = new();
    private readonly NumericUpDown nudRotation = new();
    private readonly ComboBox cmbStampLogoSource = new();
    private readonly TextBox txtStampLogoPath = new();
    private readonly Button btnBrowseStampLogo = new();
    private readonly Panel pnlStampColor = new();
    private readonly Panel pnlPagePreview = new();
    private readonly Label lblStatus = new();
    /// <summary>
    /// Current stamp colour, shown by the pnlStampColor swatch, used by the preview and saved as an
    /// HTML colour string.
    /// </summary>
    private Color stampColor = Color.Black;
    /// <summary>
    /// Drag state: set by a mouse-down inside the stamp and cleared on mouse-up. Each move computes
    /// its offset from the recorded start point and start Left/Top, not from the previous move.
    /// </summary>
    private bool draggingStamp;
    private Point dragStartPoint;
    private decimal dragStartLeft;
    private decimal dragStartTop;

    /// <summary>
    /// The parameterless form opens the notary stamp.
    /// </summary>
    public frmNotaryStamp()
        : this(PurposeNotary)
    {
    }

    /// <summary>
    /// A null, empty or whitespace purpose falls back to notary. Any other string is kept as given,
    /// so an unknown purpose gets its own key prefix and the fallback labels.
    /// </summary>
    public frmNotaryStamp(string? stampPurpose)
    {
        this.stampPurpose = string.IsNullOrWhiteSpace(stampPurpose) ? PurposeNotary : stampPurpose;
        // BuildForm must run first: LoadSettings writes into the controls it configures, and the
        // labels need stampPurpose already set.
        BuildForm();
        LoadSettings();
    }

    /// <summary>
    /// Lays out every control at fixed pixel positions: text fields on the left, inch fields in the
    /// middle, the draggable page preview on the right, and the buttons and status line at the
    /// bottom.
    /// </summary>
    private void BuildForm()
    {
        Text = GetFormTitle();
        StartPosition = FormStartPosition.CenterScreen;
        Size = new Size(1120, 680);

        AddLabel("Stamp style", 28, 30);
        cmbStampStyle.Location = new Point(200, 26);
        cmbStampStyle.Size = new Size(220, 28);
        cmbStampStyle.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbStampStyle.Items.AddRange(["Round Seal", "Rectangular Commission", "Certified Copy", "Tax Document", "Corporate Seal"]);
        // Changing the style resets width and height to that style's defaults. LoadSettings sets
        // the style before loading the saved sizes so that the saved sizes win.
        cmbStampStyle.SelectedIndexChanged += (_, _) => ApplyStampStyleDefaults();
        Controls.Add(cmbStampStyle);

        AddLabel(GetPrimaryNameLabel(), 28, 72);
        AddTextBox(txtNotaryName, 200, 68, 420);
        AddLabel(GetJurisdictionLabel(), 28, 114);
        AddTextBox(txtJurisdiction, 200, 110, 420);
        AddLabel(GetCommissionNumberLabel(), 28, 156);
        AddTextBox(txtCommissionNumber, 200, 152, 220);
        // Must follow AddTextBox for txtCommissionNumber, because the combo copies that box's
        // location to sit on top of it.
        ConfigureCorporateOrganizationType();
        AddLabel(GetDateLabel(), 28, 198);
        ConfigureDate(dtpCommissionExpires, 200, 194);
        AddLabel(GetCountyLabel(), 28, 240);
        AddTextBox(txtCounty, 200, 236, 220);
        AddLabel(GetStateLabel(), 28, 282);
        AddTextBox(txtState, 200, 278, 220);
        AddLabel(GetStampDateLabel(), 28, 324);
        ConfigureDate(dtpStampDate, 200, 320);

        AddLabel("Left inches", 470, 114);
        AddDecimal(nudLeft, 630, 110);
        AddLabel("Top inches", 470, 156);
        AddDecimal(nudTop, 630, 152);
        AddLabel("Width inches", 470, 198);
        AddDecimal(nudWidth, 630, 194);
        AddLabel("Height inches", 470, 240);
        AddDecimal(nudHeight, 630, 236);
        AddLabel("Rotation degrees", 470, 282);
        AddDecimal(nudRotation, 630, 278);
        // AddDecimal gives every inch field a 0–20 range and a 0.05 step; the rotation field
        // overrides these afterwards, so this order matters.
        nudRotation.Minimum = -180;
        nudRotation.Maximum = 180;
        nudRotation.Increment = 5;

        AddLabel("Stamp color", 470, 324);
        ConfigureStampColorControls();
        AddLabel("Stamp logo", 470, 366);
        ConfigureStampLogoControls();

        AddLabel("Drag stamp position", 800, 30);
        ConfigurePagePreview();

        var save = new Button { Text = "Save Defaults", Location = new Point(200, 545), Size = new Size(135, 38) };
        save.Click += (_, _) => SaveSettings();
        Controls.Add(save);

        var print = new Button { Text = "Preview / Print", Location = new Point(350, 545), Size = new Size(135, 38) };
        // Builds a fresh snapshot on each click, so the printout reflects the current fields even
        // when they were never saved.
        print.Click += (_, _) => NotaryStampPrinter.ShowPreview(this, BuildStampData());
        Controls.Add(print);

        var close = new Button { Text = "Close", Location = new Point(500, 545), Size = new Size(100, 38) };
        close.Click += (_, _) => Close();
        Controls.Add(close);

        lblStatus.Location = new Point(28, 605);
        lblStatus.Size = new Size(900, 28);
        Controls.Add(lblStatus);

        HelpButtonHelper.AddHelpButton(this);
    }

    /// <summary>
    /// Fills each control from saved settings, falling back to purpose-specific defaults. Any
    /// exception stops the rest of the load and shows a message, leaving the later controls at
    /// their built values.
    /// </summary>
    private void LoadSettings()
    {
        try
        {
            var settings = settingsRepository.GetSettings();
            // Setting the style fires ApplyStampStyleDefaults, which resets width and height. The
            // sizes are loaded again further down, so setting the style first and the sizes later
            // keeps the saved sizes.
            cmbStampStyle.Text = Get(settings, SettingKey(StampStyleKey), GetDefaultStampStyle());
            // For the three non-notary purposes, the one style that fits the purpose replaces the
            // saved style; the notary purpose keeps whatever was saved.
            NormalizeStampStyleForPurpose();
            txtNotaryName.Text = GetText(settings, SettingKey(NotaryNameKey), GetDefaultPrimaryName(settings));
            txtJurisdiction.Text = GetText(settings, SettingKey(JurisdictionKey), GetDefaultJurisdiction());
            txtCommissionNumber.Text = GetText(settings, SettingKey(CommissionNumberKey), string.Empty);
            // For a corporate seal the commission-number key holds the organization type.
            // Examples: a saved "LLC" maps to "Organized"; with nothing saved and the name "Acme
            // Inc.", the default is "Incorporated"; a saved blank stays blank.
            cmbCorporateOrganizationType.Text = GetCorporateOrganizationType(GetText(settings, SettingKey(CommissionNumberKey), GetDefaultCorporateOrganizationType(txtNotaryName.Text)), txtNotaryName.Text);
            txtCounty.Text = GetText(settings, SettingKey(CountyKey), string.Empty);
            txtState.Text = GetText(settings, SettingKey(StateKey), GetDefaultState());
            stampColor = GetColor(settings, SettingKey(StampColorKey), Color.Black);
            pnlStampColor.BackColor = stampColor;
            cmbStampLogoSource.Text = GetText(settings, SettingKey(StampLogoSourceKey), "Default stamp image");
            // The per-purpose path comes first. If none was saved for this purpose, the shared
            // StampLogoPath setting written by SaveSettings is the fallback.
            txtStampLogoPath.Text = GetText(settings, SettingKey(StampLogoPathKey), CustomerSettingsRepository.GetSettingValue("StampLogoPath", string.Empty));
            UpdateStampLogoControls();
            // Left, top and rotation accept zero; width and height fall back to their defaults
            // when zero or negative. Loaded values must fit the control ranges (0–20, rotation
            // −180 to 180), or the Value setter throws into the catch below.
            nudLeft.Value = GetDecimal(settings, SettingKey(LeftKey), 1.00m, true);
            nudTop.Value = GetDecimal(settings, SettingKey(TopKey), 1.00m, true);
            nudWidth.Value = GetDecimal(settings, SettingKey(WidthKey), GetDefaultWidth(), false);
            nudHeight.Value = GetDecimal(settings, SettingKey(HeightKey), GetDefaultHeight(), false);
            // Applied after the sizes load, so a notary round seal shows 1.50 inches even when
            // other sizes were saved.
            ForceNotarySealDiameter();
            nudRotation.Value = GetDecimal(settings, SettingKey(RotationKey), 0.00m, true);
            // Runs once the sizes are final, because the allowed Left and Top depend on width and
            // height.
            ClampStampToPage();
            pnlPagePreview.Invalidate();
            lblStatus.Text = "Drag the stamp on the page preview, then load paper and use Preview / Print.";
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not load notary stamp settings. " + ex.Message, "Notary Stamp", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Writes every field under this purpose's keys in a single call to the repository; failures
    /// show a message and nothing else changes on the form.
    /// </summary>
    private void SaveSettings()
    {
        try
        {
            // Enforced before the sizes are read, so a notary round seal is stored at the fixed
            // diameter.
            ForceNotarySealDiameter();
            // Decimals are written with ToString(), which follows the current culture, and
            // LoadSettings reads them back with decimal.TryParse under the same culture. For a
            // corporate seal, the commission-number key receives the organization type.
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                [SettingKey(NotaryNameKey)] = txtNotaryName.Text.Trim(),
                [SettingKey(JurisdictionKey)] = txtJurisdiction.Text.Trim(),
                [SettingKey(CommissionNumberKey)] = GetCommissionNumberValue(),
                [SettingKey(CountyKey)] = txtCounty.Text.Trim(),
                [SettingKey(StateKey)] = txtState.Text.Trim(),
                [SettingKey(LeftKey)] = nudLeft.Value.ToString(),
                [SettingKey(TopKey)] = nudTop.Value.ToString(),
                [SettingKey(WidthKey)] = nudWidth.Value.ToString(),
                [SettingKey(HeightKey)] = nudHeight.Value.ToString(),
                [SettingKey(RotationKey)] = nudRotation.Value.ToString(),
                [SettingKey(StampStyleKey)] = cmbStampStyle.Text,
                [SettingKey(StampColorKey)] = ColorTranslator.ToHtml(stampColor),
                [SettingKey(StampLogoSourceKey)] = cmbStampLogoSource.Text,
                [SettingKey(StampLogoPathKey)] = txtStampLogoPath.Text.Trim()
            };

            // A non-blank logo path is also stored under the shared StampLogoPath key, which
            // LoadSettings uses as the fallback for purposes that have no path of their own.
            if (!string.IsNullOrWhiteSpace(txtStampLogoPath.Text))
            {
                settings["StampLogoPath"] = txtStampLogoPath.Text.Trim();
            }

            settingsRepository.SaveSettings(settings);
            lblStatus.Text = "Notary stamp defaults saved.";
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save notary stamp settings. " + ex.Message, "Notary Stamp", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Snapshot of the form for the printer: text is trimmed and dates are cut to the day.
    /// </summary>
    private NotaryStampData BuildStampData()
    {
        // Same diameter rule as saving, so printing and the saved defaults agree.
        ForceNotarySealDiameter();
        // CommissionExpires is null when its picker is unchecked; CommissionNumber carries the
        // organization type for a corporate seal.
        var data = new NotaryStampData
        {
            NotaryName = txtNotaryName.Text.Trim(),
            Jurisdiction = txtJurisdiction.Text.Trim(),
            CommissionNumber = GetCommissionNumberValue(),
            CommissionExpires = dtpCommissionExpires.Checked ? dtpCommissionExpires.Value.Date : null,
            County = txtCounty.Text.Trim(),
            State = txtState.Text.Trim(),
            StampDate = dtpStampDate.Value.Date,
            LeftInches = nudLeft.Value,
            TopInches = nudTop.Value,
            WidthInches = nudWidth.Value,
            HeightInches = nudHeight.Value,
            RotationDegrees = nudRotation.Value,
            StampStyle = cmbStampStyle.Text,
            StampPurpose = stampPurpose,
            StampColor = stampColor,
            StampLogoSource = cmbStampLogoSource.Text,
            StampLogoPath = txtStampLogoPath.Text.Trim()
        };
        return data;
    }

    /// <summary>
    /// Wires the preview's paint and mouse handlers, and repaints it whenever a value that affects
    /// the drawing changes.
    /// </summary>
    private void ConfigurePagePreview()
    {
        pnlPagePreview.Location = new Point(800, 65);
        pnlPagePreview.Size = new Size(260, 420);
        pnlPagePreview.BackColor = Color.WhiteSmoke;
        pnlPagePreview.BorderStyle = BorderStyle.FixedSingle;
        pnlPagePreview.Paint += PnlPagePreview_Paint;
        pnlPagePreview.MouseDown += PnlPagePreview_MouseDown;
        pnlPagePreview.MouseMove += PnlPagePreview_MouseMove;
        // Releasing the mouse over the panel ends the drag.
        pnlPagePreview.MouseUp += (_, _) => draggingStamp = false;
        Controls.Add(pnlPagePreview);

        nudLeft.ValueChanged += (_, _) => pnlPagePreview.Invalidate();
        nudTop.ValueChanged += (_, _) => pnlPagePreview.Invalidate();
        nudWidth.ValueChanged += (_, _) => pnlPagePreview.Invalidate();
        nudHeight.ValueChanged += (_, _) => pnlPagePreview.Invalidate();
        nudRotation.ValueChanged += (_, _) => pnlPagePreview.Invalidate();
        // A second handler on the style combo, alongside ApplyStampStyleDefaults, because the
        // style also decides whether the stamp is drawn round or rectangular.
        cmbStampStyle.SelectedIndexChanged += (_, _) => pnlPagePreview.Invalidate();
    }

    /// <summary>
    /// The organization type combo shares the commission-number slot, and exactly one of the two is
    /// visible: the combo only for the corporate seal purpose.
    /// </summary>
    private void ConfigureCorporateOrganizationType()
    {
        cmbCorporateOrganizationType.Location = txtCommissionNumber.Location;
        cmbCorporateOrganizationType.Size = new Size(220, 28);
        cmbCorporateOrganizationType.DropDownStyle = ComboBoxStyle.DropDownList;
        // The leading blank item lets a corporate seal have no organization type.
        cmbCorporateOrganizationType.Items.AddRange(["", "Incorporated", "Organized", "Established", "Founded", "Formed", "Chartered", "Registered"]);
        cmbCorporateOrganizationType.Visible = stampPurpose.Equals(PurposeCorporateSeal, StringComparison.OrdinalIgnoreCase);
        txtCommissionNumber.Visible = !cmbCorporateOrganizationType.Visible;
        Controls.Add(cmbCorporateOrganizationType);
    }

    private void ConfigureStampColorControls()
    {
        pnlStampColor.Location = new Point(630, 320);
        pnlStampColor.Size = new Size(38, 27);
        pnlStampColor.BackColor = stampColor;
        pnlStampColor.BorderStyle = BorderStyle.FixedSingle;
        Controls.Add(pnlStampColor);

        var choose = new Button { Text = "Choose", Location = new Point(678, 318), Size = new Size(82, 31) };
        choose.Click += (_, _) => ChooseStampColor();
        Controls.Add(choose);
    }

    private void ConfigureStampLogoControls()
    {
        cmbStampLogoSource.Location = new Point(630, 362);
        cmbStampLogoSource.Size = new Size(150, 28);
        cmbStampLogoSource.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbStampLogoSource.Items.AddRange(["Default stamp image", "Company main logo", "Custom stamp logo"]);
        // Set before the handler is attached, which is why UpdateStampLogoControls is called
        // explicitly at the end.
        cmbStampLogoSource.SelectedIndex = 0;
        cmbStampLogoSource.SelectedIndexChanged += (_, _) => UpdateStampLogoControls();
        Controls.Add(cmbStampLogoSource);

        txtStampLogoPath.Location = new Point(630, 398);
        txtStampLogoPath.Size = new Size(150, 27);
        // Read-only: the path changes only through BrowseStampLogo or loaded settings.
        txtStampLogoPath.ReadOnly = true;
        Controls.Add(txtStampLogoPath);

        btnBrowseStampLogo.Text = "Browse";
        btnBrowseStampLogo.Location = new Point(630, 431);
        btnBrowseStampLogo.Size = new Size(82, 31);
        btnBrowseStampLogo.Click += (_, _) => BrowseStampLogo();
        Controls.Add(btnBrowseStampLogo);
        UpdateStampLogoControls();
    }

    /// <summary>
    /// The path box and Browse button are enabled only while the custom logo source is chosen.
    /// </summary>
    private void UpdateStampLogoControls()
    {
        var customLogoSelected = cmbStampLogoSource.Text.Equals("Custom stamp logo", StringComparison.OrdinalIgnoreCase);
        txtStampLogoPath.Enabled = customLogoSelected;
        btnBrowseStampLogo.Enabled = customLogoSelected;
    }

    /// <summary>
    /// Lets the user pick an image and passes it to SaveStampLogoFile. The path that call returns,
    /// not the picked file's path, goes into the box; cancelling changes nothing.
    /// </summary>
    private void BrowseStampLogo()
    {
        using var dialog = new OpenFileDialog
        {
            Title = "Select stamp logo or seal image",
            Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*"
        };

        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        try
        {
            txtStampLogoPath.Text = settingsRepository.SaveStampLogoFile(dialog.FileName);
            // Choosing a file switches the source to custom, which through the combo's handler
            // also enables the path controls.
            cmbStampLogoSource.Text = "Custom stamp logo";
            lblStatus.Text = "Stamp logo selected for this stamp print setup.";
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save the stamp logo. " + ex.Message, "Stamp Logo", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Cancelling keeps the current colour. Otherwise the swatch and preview update at once, but
    /// the colour is stored only by Save Defaults.
    /// </summary>
    private void ChooseStampColor()
    {
        using var dialog = new ColorDialog
        {
            Color = stampColor,
            FullOpen = true
        };

        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        stampColor = dialog.Color;
        pnlStampColor.BackColor = stampColor;
        pnlPagePreview.Invalidate();
    }

    /// <summary>
    /// Draws a white page scaled into the panel, then the stamp at its inch position, rotated about
    /// its own center, as a translucent shape with a short caption.
    /// </summary>
    private void PnlPagePreview_Paint(object? sender, PaintEventArgs e)
    {
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        var pageBounds = GetPreviewPageBounds();
        using var pageBrush = new SolidBrush(Color.White);
        using var pagePen = new Pen(Color.DimGray);
        e.Graphics.FillRectangle(pageBrush, pageBounds);
        e.Graphics.DrawRectangle(pagePen, pageBounds.X, pageBounds.Y, pageBounds.Width, pageBounds.Height);

        var stampBounds = GetPreviewStampBounds(pageBounds);
        // Saving the graphics state lets Restore drop the rotation, so the transform does not
        // carry into later drawing.
        var state = e.Graphics.Save();
        // Translate to the stamp center, rotate, then translate back, so the rotation turns around
        // the stamp center rather than the panel origin.
        e.Graphics.TranslateTransform(stampBounds.X + stampBounds.Width / 2f, stampBounds.Y + stampBounds.Height / 2f);
        e.Graphics.RotateTransform((float)nudRotation.Value);
        e.Graphics.TranslateTransform(-(stampBounds.X + stampBounds.Width / 2f), -(stampBounds.Y + stampBounds.Height / 2f));

        // An alpha of 45 out of 255 gives a light fill, so the outline and caption stand out.
        using var stampBrush = new SolidBrush(Color.FromArgb(45, stampColor));
        using var stampPen = new Pen(stampColor, 2f);
        // The Round Seal and Corporate Seal styles draw an ellipse; every other style draws a
        // rectangle.
        if (IsRoundSealSelected())
        {
            e.Graphics.FillEllipse(stampBrush, stampBounds);
            e.Graphics.DrawEllipse(stampPen, stampBounds);
        }
        else
        {
            e.Graphics.FillRectangle(stampBrush, stampBounds);
            e.Graphics.DrawRectangle(stampPen, stampBounds.X, stampBounds.Y, stampBounds.Width, stampBounds.Height);
        }

        using var font = new Font("Segoe UI", 8, FontStyle.Bold);
        using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        using var textBrush = new SolidBrush(stampColor);
        e.Graphics.DrawString(GetPreviewText(), font, textBrush, stampBounds, format);
        e.Graphics.Restore(state);
    }

    /// <summary>
    /// Checks run in order: corporate purpose, round styles, certified copy, tax document, and
    /// otherwise 3.00 × 1.40 for Rectangular Commission. Example: the certified copy purpose gives
    /// 3.75 × 1.65, and Left is then limited to 8.5 − 3.75 = 4.75 inches.
    /// </summary>
    private void ApplyStampStyleDefaults()
    {
        if (IsCorporateSeal())
        {
            nudWidth.Value = 1.50m;
            nudHeight.Value = 1.50m;
        }
        else if (IsRoundSealSelected())
        {
            nudWidth.Value = 1.50m;
            nudHeight.Value = 1.50m;
        }
        else if (IsCertifiedCopy())
        {
            nudWidth.Value = 3.75m;
            nudHeight.Value = 1.65m;
        }
        else if (IsTaxDocument())
        {
            nudWidth.Value = 3.00m;
            nudHeight.Value = 0.90m;
        }
        else
        {
            nudWidth.Value = 3.00m;
            nudHeight.Value = 1.40m;
        }

        // A larger size can push the stamp off the page, so the position is clamped again.
        ClampStampToPage();
        pnlPagePreview.Invalidate();
    }

    /// <summary>
    /// True for the two styles drawn as circles.
    /// </summary>
    private bool IsRoundSealSelected()
    {
        return cmbStampStyle.Text.Equals("Round Seal", StringComparison.OrdinalIgnoreCase)
               || cmbStampStyle.Text.Equals("Corporate Seal", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Matches either the purpose or the style, so a notary user who picks the Certified Copy style
    /// gets the same size defaults.
    /// </summary>
    private bool IsCertifiedCopy()
    {
        return stampPurpose.Equals(PurposeCertifiedCopy, StringComparison.OrdinalIgnoreCase)
               || cmbStampStyle.Text.Equals("Certified Copy", StringComparison.OrdinalIgnoreCase);
    }

    private bool IsTaxDocument()
    {
        return stampPurpose.Equals(PurposeTaxDocument, StringComparison.OrdinalIgnoreCase)
               || cmbStampStyle.Text.Equals("Tax Document", StringComparison.OrdinalIgnoreCase);
    }

    private bool IsCorporateSeal()
    {
        return stampPurpose.Equals(PurposeCorporateSeal, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only a notary-purpose round seal is locked to the fixed diameter; corporate seals and the
    /// other styles stay resizable.
    /// </summary>
    private bool IsNotaryPublicSeal()
    {
        return stampPurpose.Equals(PurposeNotary, StringComparison.OrdinalIgnoreCase)
               && cmbStampStyle.Text.Equals("Round Seal", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Overwrites width and height with the fixed diameter; does nothing for every other purpose or
    /// style.
    /// </summary>
    private void ForceNotarySealDiameter()
    {
        if (!IsNotaryPublicSeal())
        {
            return;
        }

        nudWidth.Value = NotarySealDiameterInches;
        nudHeight.Value = NotarySealDiameterInches;
    }

    /// <summary>
    /// Starts a drag only when the press falls inside the stamp's unrotated bounds, and records the
    /// press point plus the Left/Top at that moment.
    /// </summary>
    private void PnlPagePreview_MouseDown(object? sender, MouseEventArgs e)
    {
        var stampBounds = GetPreviewStampBounds(GetPreviewPageBounds());
        if (!stampBounds.Contains(e.Location))
        {
            return;
        }

        draggingStamp = true;
        dragStartPoint = e.Location;
        dragStartLeft = nudLeft.Value;
        dragStartTop = nudTop.Value;
    }

    /// <summary>
    /// Converts the mouse offset from the drag start into inches using the preview scale. Example:
    /// a page drawn 240 px wide gives 8.5/240 ≈ 0.0354 in/px, so a 100 px move to the right adds
    /// about 3.54 inches to the starting Left.
    /// </summary>
    private void PnlPagePreview_MouseMove(object? sender, MouseEventArgs e)
    {
        if (!draggingStamp)
        {
            return;
        }

        var pageBounds = GetPreviewPageBounds();
        var inchesPerPixel = 8.5m / (decimal)pageBounds.Width;
        var dx = (e.X - dragStartPoint.X) * inchesPerPixel;
        var dy = (e.Y - dragStartPoint.Y) * inchesPerPixel;
        // Clamped to the control range first, since setting Value outside it would throw, then
        // kept on the page by ClampStampToPage.
        nudLeft.Value = ClampDecimal(dragStartLeft + dx, nudLeft.Minimum, nudLeft.Maximum);
        nudTop.Value = ClampDecimal(dragStartTop + dy, nudTop.Minimum, nudTop.Maximum);
        ClampStampToPage();
        pnlPagePreview.Invalidate();
    }

    /// <summary>
    /// Fits an 8.5 × 11 page inside the panel with 10 px margins: start from the full width, and if
    /// the resulting height is too tall, fit to the height instead. Example: 240 px of width gives
    /// 240 / (8.5/11) ≈ 310.6 px of height, which is kept if it fits. The page is centered
    /// horizontally, 10 px from the top.
    /// </summary>
    private RectangleF GetPreviewPageBounds()
    {
        float availableWidth = pnlPagePreview.ClientSize.Width - 20;
        float availableHeight = pnlPagePreview.ClientSize.Height - 20;
        var aspect = 8.5f / 11f;
        var width = availableWidth;
        var height = width / aspect;
        if (height > availableHeight)
        {
            height = availableHeight;
            width = height * aspect;
        }

        return new RectangleF((pnlPagePreview.ClientSize.Width - width) / 2f, 10f, width, height);
    }

    /// <summary>
    /// Maps the inch fields to preview pixels using the page's pixels per inch. Width and height
    /// are at least 2 px so a tiny stamp stays visible and clickable.
    /// </summary>
    private RectangleF GetPreviewStampBounds(RectangleF pageBounds)
    {
        var pixelsPerInch = pageBounds.Width / 8.5f;
        return new RectangleF(
            pageBounds.X + (float)nudLeft.Value * pixelsPerInch,
            pageBounds.Y + (float)nudTop.Value * pixelsPerInch,
            Math.Max(2, (float)nudWidth.Value * pixelsPerInch),
            Math.Max(2, (float)nudHeight.Value * pixelsPerInch));
    }

    /// <summary>
    /// Keeps the stamp's right and bottom edges on the page: Left ≤ 8.5 − width and Top ≤ 11 −
    /// height, never below zero. A stamp wider than the page gets Left 0.
    /// </summary>
    private void ClampStampToPage()
    {
        var maxLeft = Math.Max(0m, PageWidthInches - nudWidth.Value);
        var maxTop = Math.Max(0m, PageHeightInches - nudHeight.Value);
        nudLeft.Value = ClampDecimal(nudLeft.Value, 0m, Math.Min(nudLeft.Maximum, maxLeft));
        nudTop.Value = ClampDecimal(nudTop.Value, 0m, Math.Min(nudTop.Maximum, maxTop));
    }

    /// <summary>
    /// Returns min when the value is below min, otherwise max when it is above max; callers pass
    /// min ≤ max.
    /// </summary>
    private static decimal ClampDecimal(decimal value, decimal min, decimal max)
    {
        if (value < min)
        {
            return min;
        }

        return value > max ? max : value;
    }

    /// <summary>
    /// Labels sit 4 px below the given y so their text lines up with the 27 px controls beside
    /// them.
    /// </summary>
    private void AddLabel(string text, int x, int y)
    {
        Controls.Add(new Label
        {
            Text = text,
            Location = new Point(x, y + 4),
            Size = new Size(160, 25)
        });
    }

    private void AddTextBox(TextBox textBox, int x, int y, int width)
    {
        textBox.Location = new Point(x, y);
        textBox.Size = new Size(width, 27);
        Controls.Add(textBox);
    }

    /// <summary>
    /// Pickers start checked; for the expiry picker, an unchecked state later becomes a null
    /// CommissionExpires.
    /// </summary>
    private void ConfigureDate(DateTimePicker picker, int x, int y)
    {
        picker.Location = new Point(x, y);
        picker.Size = new Size(220, 27);
        DatePickerTypingHelper.Configure(picker, true, false);
        picker.Checked = true;
        Controls.Add(picker);
    }

    /// <summary>
    /// Shared setup for the inch fields: two decimals, 0.05 steps, range 0 to 20.
    /// </summary>
    private void AddDecimal(NumericUpDown number, int x, int y)
    {
        number.Location = new Point(x, y);
        number.Size = new Size(150, 27);
        number.DecimalPlaces = 2;
        number.Increment = 0.05m;
        number.Minimum = 0;
        number.Maximum = 20;
        number.TextAlign = HorizontalAlignment.Right;
        number.ThousandsSeparator = false;
        Controls.Add(number);
    }

    /// <summary>
    /// Treats a missing, empty or whitespace value as unset and returns the default; the stamp
    /// style uses it, so a blank saved style still yields a real style.
    /// </summary>
    private static string Get(Dictionary<string, string> settings, string key, string defaultValue)
    {
        return settings.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value) ? value : defaultValue;
    }

    private static string GetText(Dictionary<string, string> settings, string key, string defaultValue)
    {
        // A saved blank value is a valid choice and does not fall back to the default.
        return settings.TryGetValue(key, out var value) ? value : defaultValue;
    }

    /// <summary>
    /// Returns the default when the key is missing or does not parse as a decimal; with allowZero
    /// false, zero and negative values fall back too. Example: a saved width "0" gives the
    /// purpose's default width, while a saved left "0" is kept.
    /// </summary>
    private static decimal GetDecimal(Dictionary<string, string> settings, string key, decimal defaultValue, bool allowZero)
    {
        if (!settings.TryGetValue(key, out var value) || !decimal.TryParse(value, out var parsed))
        {
            return defaultValue;
        }

        return !allowZero && parsed <= 0 ? defaultValue : parsed;
    }

    /// <summary>
    /// Reads the HTML colour string that SaveSettings writes; a blank or unparseable value falls
    /// back to the default instead of failing the load.
    /// </summary>
    private static Color GetColor(Dictionary<string, string> settings, string key, Color defaultValue)
    {
        if (!settings.TryGetValue(key, out var value) || string.IsNullOrWhiteSpace(value))
        {
            return defaultValue;
        }

        try
        {
            return ColorTranslator.FromHtml(value);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Notary keys pass through unchanged; other purposes replace the "NotaryStamp." prefix.
    /// Example: the purpose "TaxDocument" turns "NotaryStamp.LeftInches" into
    /// "TaxDocumentStamp.LeftInches".
    /// </summary>
    private string SettingKey(string notaryKey)
    {
        if (stampPurpose.Equals(PurposeNotary, StringComparison.OrdinalIgnoreCase))
        {
            return notaryKey;
        }

        var suffix = notaryKey.StartsWith("NotaryStamp.", StringComparison.OrdinalIgnoreCase)
            ? notaryKey["NotaryStamp.".Length..]
            : notaryKey;
        return stampPurpose + "Stamp." + suffix;
    }

    /// <summary>
    /// Unknown purposes fall through to the notary title, as they do in the label switches below.
    /// </summary>
    private string GetFormTitle()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Certified Copy Stamp",
            PurposeTaxDocument => "Tax Document Stamp",
            PurposeCorporateSeal => "Corporate Seal",
            _ => "Notary Public Stamp"
        };
    }

    private string GetDefaultStampStyle()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Certified Copy",
            PurposeTaxDocument => "Tax Document",
            PurposeCorporateSeal => "Corporate Seal",
            _ => "Round Seal"
        };
    }

    /// <summary>
    /// Leaves the style alone for the notary purpose and for any unrecognised purpose.
    /// </summary>
    private void NormalizeStampStyleForPurpose()
    {
        if (stampPurpose.Equals(PurposeCertifiedCopy, StringComparison.OrdinalIgnoreCase))
        {
            cmbStampStyle.Text = "Certified Copy";
        }
        else if (stampPurpose.Equals(PurposeTaxDocument, StringComparison.OrdinalIgnoreCase))
        {
            cmbStampStyle.Text = "Tax Document";
        }
        else if (stampPurpose.Equals(PurposeCorporateSeal, StringComparison.OrdinalIgnoreCase))
        {
            cmbStampStyle.Text = "Corporate Seal";
        }
    }

    private string GetPrimaryNameLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Signer name",
            PurposeTaxDocument => "Prepared by",
            PurposeCorporateSeal => "Company name",
            _ => "Notary name"
        };
    }

    private string GetJurisdictionLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Certification text",
            PurposeTaxDocument => "Tax statement",
            PurposeCorporateSeal => "Seal year",
            _ => "Jurisdiction"
        };
    }

    private string GetCommissionNumberLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Certificate title",
            PurposeTaxDocument => "Reference no.",
            PurposeCorporateSeal => "Organization type",
            _ => "Commission no."
        };
    }

    private string GetDateLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Certification date",
            PurposeTaxDocument => "Tax period date",
            PurposeCorporateSeal => "Seal date",
            _ => "Commission expires"
        };
    }

    private string GetCountyLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Signed at",
            PurposeTaxDocument => "Office / Dept.",
            PurposeCorporateSeal => "Location",
            _ => "County"
        };
    }

    private string GetStateLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "State",
            PurposeTaxDocument => "State",
            PurposeCorporateSeal => "State",
            _ => "State"
        };
    }

    private string GetStampDateLabel()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "Stamp date",
            PurposeTaxDocument => "Received date",
            PurposeCorporateSeal => "Stamp date",
            _ => "Stamp date"
        };
    }

    /// <summary>
    /// A corporate seal with no saved name starts from the shared CompanyName setting; every other
    /// case starts empty.
    /// </summary>
    private string GetDefaultPrimaryName(Dictionary<string, string> settings)
    {
        if (stampPurpose.Equals(PurposeCorporateSeal, StringComparison.OrdinalIgnoreCase)
            && settings.TryGetValue("CompanyName", out var companyName))
        {
            return companyName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Default text for the second field. For a corporate seal it is the current year, which
    /// matches its "Seal year" label.
    /// </summary>
    private string GetDefaultJurisdiction()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "I certify this is a true copy",
            PurposeTaxDocument => "Tax document received",
            PurposeCorporateSeal => DateTime.Today.Year.ToString(),
            _ => "Notary Public"
        };
    }

    /// <summary>
    /// Only the notary purpose has a default state.
    /// </summary>
    private string GetDefaultState()
    {
        return stampPurpose.Equals(PurposeNotary, StringComparison.OrdinalIgnoreCase) ? "Connecticut" : string.Empty;
    }

    /// <summary>
    /// Matches the sizes ApplyStampStyleDefaults sets for the same purposes. The guarded arm gives
    /// the notary purpose its 1.50 seal size; unknown purposes get 3.00 × 1.40.
    /// </summary>
    private decimal GetDefaultWidth()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => 3.75m,
            PurposeTaxDocument => 3.00m,
            PurposeCorporateSeal => 1.50m,
            _ when stampPurpose.Equals(PurposeNotary, StringComparison.OrdinalIgnoreCase) => 1.50m,
            _ => 3.00m
        };
    }

    private decimal GetDefaultHeight()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => 1.65m,
            PurposeTaxDocument => 0.90m,
            PurposeCorporateSeal => 1.50m,
            _ when stampPurpose.Equals(PurposeNotary, StringComparison.OrdinalIgnoreCase) => 1.50m,
            _ => 1.40m
        };
    }

    /// <summary>
    /// Short caption drawn in the middle of the preview stamp; notary and unknown purposes show
    /// SEAL for round styles and STAMP otherwise.
    /// </summary>
    private string GetPreviewText()
    {
        return stampPurpose switch
        {
            PurposeCertifiedCopy => "COPY",
            PurposeTaxDocument => "TAX",
            PurposeCorporateSeal => "SEAL",
            _ => IsRoundSealSelected() ? "SEAL" : "STAMP"
        };
    }

    /// <summary>
    /// For a corporate seal, the organization type fills the commission-number slot in both the
    /// saved settings and the printed data.
    /// </summary>
    private string GetCommissionNumberValue()
    {
        return stampPurpose.Equals(PurposeCorporateSeal, StringComparison.OrdinalIgnoreCase)
            ? cmbCorporateOrganizationType.Text.Trim()
            : txtCommissionNumber.Text.Trim();
    }

    /// <summary>
    /// Guesses an organization type from the end of the company name, ignoring case, surrounding
    /// spaces and trailing periods. Example: "Acme Corp." becomes "ACME CORP" and yields
    /// "Incorporated"; "Acme LLC" yields "Organized"; anything else yields "Established".
    /// </summary>
    private static string GetDefaultCorporateOrganizationType(string companyName)
    {
        var normalized = companyName.Trim().TrimEnd('.').ToUpperInvariant();
        if (normalized.EndsWith("LLC", StringComparison.Ordinal) || normalized.EndsWith("LIMITED LIABILITY CORP", StringComparison.Ordinal))
        {
            return "Organized";
        }

        if (normalized.EndsWith("CORP", StringComparison.Ordinal) || normalized.EndsWith("INC", StringComparison.Ordinal))
        {
            return "Incorporated";
        }

        return "Established";
    }

    /// <summary>
    /// Maps a saved value to a combo item. A blank value stays blank, and the corporation and LLC
    /// labels map to Incorporated and Organized. A value already in the list is returned with its
    /// saved casing, and anything unrecognised is guessed from the company name.
    /// </summary>
    private static string GetCorporateOrganizationType(string? savedValue, string companyName)
    {
        var value = (savedValue ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return string.Empty;
        }

        if (value.Equals("Corporation (Inc.)", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Corporation (Corp.)", StringComparison.OrdinalIgnoreCase))
        {
            return "Incorporated";
        }

        if (value.Equals("LLC", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Limited Liability Corp", StringComparison.OrdinalIgnoreCase))
        {
            return "Organized";
        }

        if (value.Equals("Incorporated", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Organized", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Established", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Founded", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Formed", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Chartered", StringComparison.OrdinalIgnoreCase)
            || value.Equals("Registered", StringComparison.OrdinalIgnoreCase))
        {
            return value;
        }

        return GetDefaultCorporateOrganizationType(companyName);
    }
}
