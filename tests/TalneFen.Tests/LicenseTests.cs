/*
 * Checks the licence codes end to end: LicenseCodeGenerator produces serials and unlock keys, and
 * LicenseService reads them back and checks them. A stored trial is written through
 * CustomerSettingsRepository and judged from those settings. The generator screen is driven to
 * save a trial into the issued-licence table, and its rows are picked out by owner name.
 */
namespace TalneFen.Tests;

[Collection("Database")]
public class LicenseTests
{
    [Fact]
    public void Generated_serials_carry_their_licence_type_and_trial_days()
    {
        // The owner is trimmed and its inner run of spaces collapsed, so "  Acme   Records  " is
        // registered as "Acme Records".
        var trial = LicenseCodeGenerator.CreateTrialLicense("  Acme   Records  ", 42, 45, new DateTime(2026, 12, 1));
        var full = LicenseCodeGenerator.CreateLicense("Acme Records", 42, new DateTime(2026, 12, 1));

        Assert.Equal("Acme Records", trial.RegisteredOwner);
        Assert.True(LicenseService.IsTrialSerialNumber(trial.SerialNumber));
        Assert.Equal("Trial", LicenseService.GetLicenseType(trial.SerialNumber));
        Assert.Equal(45, LicenseService.GetTrialDays(trial.SerialNumber));
        Assert.Equal("Full", LicenseService.GetLicenseType(full.SerialNumber));
        Assert.Equal(0, LicenseService.GetTrialDays(full.SerialNumber));
        // Both licences share owner, number and date, so different keys show that the licence type
        // is part of what the key covers.
        Assert.NotEqual(trial.UnlockKey, full.UnlockKey);
    }

    [Fact]
    public void A_wrong_key_an_edited_owner_or_an_edited_serial_is_refused()
    {
        var licence = LicenseCodeGenerator.CreateLicense("Acme Records", 7, new DateTime(2026, 1, 5));

        // Each call changes one input (the key, the owner, the FUL marker in the serial, or the
        // whole serial), and each must be refused on its own.
        Assert.False(LicenseService.IsValidUnlockKey(licence.RegisteredOwner, licence.SerialNumber, "0000-0000-0000-0000-0000"));
        Assert.False(LicenseService.IsValidUnlockKey("Acme Records Inc", licence.SerialNumber, licence.UnlockKey));
        Assert.False(LicenseService.IsValidUnlockKey(licence.RegisteredOwner, licence.SerialNumber.Replace("FUL", "TRL"), licence.UnlockKey));
        Assert.False(LicenseService.IsValidUnlockKey(licence.RegisteredOwner, "not a serial", licence.UnlockKey));
    }

    [Fact]
    public void An_expired_stored_trial_is_reported_and_is_no_valid_registration()
    {
        new CustomerSettingsRepository().SaveSettings(new Dictionary<string, string>
        {
            [CustomerSettingsRepository.ProductRegistered] = "1",
            [CustomerSettingsRepository.RegisteredOwner] = "Acme Records",
            [CustomerSettingsRepository.ProductSerialNumber] = "TRL-030-00042-20260101",
            [CustomerSettingsRepository.ProductUnlockKey] = "0000-0000-0000-0000-0000",
            [CustomerSettingsRepository.ProductTrialActivationDate] = DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd")
        });

        Assert.True(LicenseService.IsStoredTrialExpired());
        Assert.False(LicenseService.IsStoredRegistrationValid());
        // Activated 30 days ago, this serial is still running, while the stored one activated 31
        // days ago is expired.
        Assert.False(LicenseService.IsTrialExpired("TRL-030-00042-20260101", DateTime.Today.AddDays(-30), DateTime.Today));
    }

    [Fact]
    public void Licence_generator_generates_saves_and_reloads_a_trial()
    {
        using var form = new frmLicenseGenerator();
        form.Show();
        form.Controls.Find("txtRegisteredOwner", true).OfType<TextBox>().Single().Text = "Register Test Owner";
        form.Controls.Find("chkTrialLicense", true).OfType<CheckBox>().Single().Checked = true;
        // Save is found among the form's direct controls by its caption; two clicks must still
        // leave one row, so a repeated save adds no duplicate.
        var save = form.Controls.OfType<Button>().Single(button => button.Text == "Save");
        save.PerformClick();
        save.PerformClick();

        var rows = new IssuedLicenseRepository().GetIssuedLicenses().Rows.Cast<System.Data.DataRow>()
            .Where(row => (string)row["RegisteredOwner"] == "Register Test Owner").ToList();
        var row = Assert.Single(rows);
        Assert.Equal("Trial", row["LicenseType"]);
        // No trial length is typed on the form, so 30 is the length the screen fills in by itself.
        Assert.Equal(30, row["TrialDays"]);
        Assert.Equal(DateTime.Today, row["IssueDate"]);
    }
}
