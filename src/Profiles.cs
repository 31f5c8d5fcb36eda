/*
 * Runs the settings form. At load it reads the saved computer profiles, the chosen skin and the
 * autoload flag from the current user's registry key, and it scans the skins folder next to the
 * executable. One TouchListBox is reused for every screen. ScreenState records which screen is
 * shown, and both the list click and the two bottom buttons dispatch on it. Edits stay in the
 * in-memory TabProfiles and TabSkins lists until Back on the main options screen writes them all
 * to the registry, closes this form and returns to ParentForm. Each screen loader sets ScreenState
 * and the button texts first, then rebuilds the list items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using mirabyte.Mobile.TouchControls2;

using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace GRemote
{
    public class Profiles : Form
    {
        /// <summary>
        /// Created the first time Add computer is tapped and reused after that; its ParentForm is
        /// set to this form.
        /// </summary>
        public IPProfile ipProfile;
        public Welcome ParentForm;
        private string SkinPath;
        /// <summary>
        /// Holds sProfile values in registry slot order: entry i is saved as Name{i}, IP{i} and so
        /// on. Row i on the delete and default screens maps to entry i.
        /// </summary>
        private ArrayList TabProfiles = new ArrayList();
        /// <summary>
        /// Holds one sSkin per subfolder of SkinPath, in the order Directory.GetDirectories
        /// returned them. The entry marked iSdefault is the one saved as Skin.
        /// </summary>
        private ArrayList TabSkins = new ArrayList();
        /// <summary>
        /// Row height in pixels for list items. loadImages resets it from the form's current scale
        /// to 80, 50 or 40.
        /// </summary>
        private int ItemHeight = 80;
        /// <summary>
        /// Chooses which handler the list click and the bottom buttons go to. Each Load method sets
        /// it before building its list.
        /// </summary>
        private tScreenState ScreenState;
        /// <summary>
        /// Skin row chosen on the skin screen. It is applied only when Apply is pressed on the
        /// preview, and stays -1 until a skin is clicked.
        /// </summary>
        private int tempSkinSelected = -1;
        private int oldDefaultIdx = -1;

        #region Images
        private AlphaImage BTIcon;
        private AlphaImage IPIcon;
        private AlphaImage DefaultIcon;
        private AlphaImage CheckboxIcon;
        private AlphaImage CheckboxUnIcon;
        private AlphaImage MoreIcon;
        private AlphaImage AddCompIcon;
        private AlphaImage RemoveCompIcon;
        private AlphaImage DefaultCompIcon;
        private AlphaImage SkinsIcon;
        private AlphaImage AboutIcon;
        /// <summary>
        /// Row backgrounds shared by every list item; loadImages picks the large or the small
        /// variant.
        /// </summary>
        private AlphaImage Background;
        private AlphaImage BackgroundSelected;
        #endregion

        #region Controls
        private TouchTitleBar TouchTitleBar1;
        private PictureBox pbPreview;
        private TouchCheckBox LoadChb;
        private Label labSkinInfo;
        private Label labThisDevice;
        private TouchPictureButton Title;
        private TouchPictureButton btLeft;
        private TouchPictureButton btRight;
        private TouchListBox ProfilesList;
        #endregion

        /// <summary>
        /// Replaces the designer's resource images on the buttons and the title before the first
        /// layout.
        /// </summary>
        public Profiles()
        {
            InitializeComponent();

            btRight.BackgroundImage = Properties.Resources.menuButton;
            btLeft.BackgroundImage = Properties.Resources.menuButton;
            Title.BackgroundImage = Properties.Resources.Title;

            TabProfiles.Clear();
            // Mono scales the form before its controls, so they are laid out again at the scaled size.
            Profiles_Resize(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads all list icons and picks the row size and background set from
        /// CurrentAutoScaleDimensions.Height, which equals the designer's 192 when the form runs at
        /// that scale. At 192, rows are 80 pixels and use the large images. Otherwise the small
        /// images are used, with rows of 50 at 128 and 40 at any other value. Every screen loader
        /// calls it before adding items, because SettingsItem receives the images and ItemHeight as
        /// constructor arguments.
        /// </summary>
        private void loadImages()
        {
            BTIcon = AlphaImage.FromByteArray(Properties.Resources.bt_icon);
            IPIcon = AlphaImage.FromByteArray(Properties.Resources.ip_icon);
            DefaultIcon = AlphaImage.FromByteArray(Properties.Resources.star);
            MoreIcon = AlphaImage.FromByteArray(Properties.Resources.more);

            AddCompIcon = AlphaImage.FromByteArray(Properties.Resources.add_comp);
            RemoveCompIcon = AlphaImage.FromByteArray(Properties.Resources.remove_comp);
            DefaultCompIcon = AlphaImage.FromByteArray(Properties.Resources.default_comp);
            SkinsIcon = AlphaImage.FromByteArray(Properties.Resources.skins);
            AboutIcon = AlphaImage.FromByteArray(Properties.Resources.about);

            if (this.CurrentAutoScaleDimensions.Height == 192)
            {
                ItemHeight = 80;
                Background = AlphaImage.FromByteArray(Properties.Resources.profileBackground);
                BackgroundSelected = AlphaImage.FromByteArray(Properties.Resources.profileBackground_selected);
                CheckboxIcon = AlphaImage.FromByteArray(Properties.Resources.ptaszek);
                CheckboxUnIcon = AlphaImage.FromByteArray(Properties.Resources.ptaszek_un);
            }
            else
            {
                Background = AlphaImage.FromByteArray(Properties.Resources.profileBackground_small);
                BackgroundSelected = AlphaImage.FromByteArray(Properties.Resources.profileBackground_small_selected);
                CheckboxIcon = AlphaImage.FromByteArray(Properties.Resources.ptaszek_small);
                CheckboxUnIcon = AlphaImage.FromByteArray(Properties.Resources.ptaszek_small_un);

                if (this.CurrentAutoScaleDimensions.Height == 128)
                    ItemHeight = 50;
                else
                    ItemHeight = 40;
            }

            // The autoload checkbox uses the same size set as the list.
            LoadChb.ImageChecked = CheckboxIcon;
            LoadChb.ImageUnchecked = CheckboxUnIcon;
        }

        #region Startup
        /// <summary>
        /// Reads the registry state first, then lists the skins, then shows the options screen.
        /// GetSkinName is consulted only when no skin name was saved.
        /// </summary>
        private void Profiles_Load(object sender, EventArgs e)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
            sProfile profile;
            sSkin skin;
            string sSkinName;
            int def;
            int i;

            //odczyt profilow
            try
            {
                // A missing Default value yields an empty string, so int.Parse throws and def
                // becomes -1, which leaves no profile marked default.
                def = int.Parse(key.GetValue("Default", "").ToString());
            }
            catch
            {
                def = -1;
            }

            // The same profile and skin variables are refilled on each pass before being added to
            // the lists.
            skin = new sSkin();
            profile = new sProfile();
            i = 0;
            // Reads slots from 0 upward until the first slot whose IP value is missing or empty;
            // that slot is not added. Example: with IP0 and IP1 set and no IP2, two profiles are
            // loaded.
            while (true)
            {
                profile.Address = key.GetValue("IP" + i.ToString(), "").ToString();
                profile.Name = key.GetValue("Name" + i.ToString(), "").ToString();
                profile.Mac = key.GetValue("Mac" + i.ToString(), "").ToString();
                profile.Pass = key.GetValue("Password" + i.ToString(), "").ToString();
                // isIP defaults to 1 when absent. On the list screens, 1 selects IPIcon and any
                // other value selects BTIcon.
                profile.isIP = (int)key.GetValue("isIP" + i.ToString(), 1);

                if (def == i)
                    profile.iSdefault = true;
                else
                    profile.iSdefault = false;

                profile.deleteIt = false;
                if (profile.Address == "") break;
                TabProfiles.Add(profile);
                i++;
            }

            //odczyt skina
            sSkinName = key.GetValue("Skin", "").ToString();

            if (sSkinName.Length <= 0)
                sSkinName = GetSkinName();

            // Only the exact string 1 turns autoload on.
            if (key.GetValue("AutoLoad", "0").ToString() == "1") LoadChb.Checked = true;
            else LoadChb.Checked = false;
            LoadChb.Refresh();

            Assembly ass = Assembly.GetExecutingAssembly();
            // SkinPath ends in a slash, so f.Substring(SkinPath.Length) below leaves just the
            // folder name.
            SkinPath = Path.GetDirectoryName(ass.Location) + "/skins/";
            TabSkins.Clear();

            if (Directory.Exists(SkinPath))
            {
                string filename;
                String[] SkinDirs;
                SkinDirs = Directory.GetDirectories(SkinPath);
                foreach (string f in SkinDirs)
                {
                    skin.Name = f.Substring(SkinPath.Length);
                    if (skin.Name == sSkinName)
                        skin.iSdefault = true;
                    else skin.iSdefault = false;

                    // A folder without 0.png is still listed, with -1 for both sizes.
                    filename = SkinPath + skin.Name + "/0.png";
                    if (File.Exists(filename))
                    {
                        Bitmap bitmap = new Bitmap(filename);
                        skin.Width = bitmap.Width;
                        skin.Height = bitmap.Height;
                        bitmap.Dispose();
                    }
                    else
                    {
                        skin.Width = -1;
                        skin.Height = -1;
                    }
                    TabSkins.Add(skin);
                }
            }
            else
            {
                // Without the folder, TabSkins stays empty and the skin screen shows no rows.
                MessageBox.Show("Can't open skin directory!!!", "Error");
            }
            key.Close();

            LoadProfileOptions(AnimationDirection.Fade);
        }
        #endregion

        #region Add profile
        /// <summary>
        /// Appends a profile with an empty password to the end of TabProfiles. It appears in the
        /// lists only when a screen is rebuilt, and it is saved with the rest on Back from the
        /// options screen. A profile added to an empty list is made the default.
        /// </summary>
        public void AddProfile(string Name, string Address, string mac, int isIP)
        {
            sProfile prof;
            prof = new sProfile();
            prof.Address = Address;
            prof.Name = Name;
            prof.Mac = mac;
            prof.Pass = "";
            prof.isIP = isIP;

            if (TabProfiles.Count == 0)
                prof.iSdefault = true;

            TabProfiles.Add(prof);
        }
        #endregion

        #region Menu Key
        /// <summary>
        /// Shows the pressed image for either bottom button; MouseUp restores the normal one.
        /// </summary>
        private void menuKey_MouseDown(object sender, MouseEventArgs e)
        {
            ((TouchPictureButton)sender).BackgroundImage = Properties.Resources.menuButton_pressed;
            ((TouchPictureButton)sender).Refresh();
        }
        #endregion

        #region Profiles List
        /// <summary>
        /// LoadProfileOptions fixes the rows as 0 add, 1 delete, 2 default, 3 skin, 4 about. -1
        /// means no row was hit.
        /// </summary>
        private void Options_ItemClick(object sender, int SelectedIndex)
        {
            if (SelectedIndex == -1)
                return;

            switch (SelectedIndex)
            {
                case 0:
                    // Clearing the list before showing ipProfile leaves this form with no rows
                    // until a Load method rebuilds them.
                    Cursor.Current = Cursors.WaitCursor;
                    Title.Text = "Please wait...";
                    Title.Refresh();
                    if (ipProfile == null)
                    {
                        ipProfile = new IPProfile();
                        ipProfile.ParentForm = this;
                    }
                    loadImages();
                    ProfilesList.PrepareAnimation();
                    ProfilesList.Items.Clear();
                    ProfilesList.UpdateList(AnimationDirection.Left, AnimationType.Fade, false);
                    Cursor.Current = Cursors.Default;

                    ipProfile.Show();
                    break;
                case 1:
                    LoadProfilesToDelete();
                    break;
                case 2:
                    LoadProfilesToSelectDefault();
                    break;
                case 3:
                    LoadSkins(AnimationDirection.Left);
                    break;
                case 4:
                    LoadAbout();
                    break;
            }
        }

        /// <summary>
        /// Routes a row tap by ScreenState. The preview and about screens have no rows, so they
        /// have no case here.
        /// </summary>
        private void ProfilesList_ItemClick(object sender, ItemEventArgs e)
        {
            int SelectedIndex = e.Item.Index;

            switch (ScreenState)
            {
                case tScreenState.ProfileOptionsScreen:
                    Options_ItemClick(sender, SelectedIndex);
                    break;
                case tScreenState.DeleteScreen:
                    DeleteProfile_ItemClick(sender, SelectedIndex);
                    break;
                case tScreenState.DefaultScreen:
                    Default_ItemClick(sender, SelectedIndex);
                    break;
                case tScreenState.SkinScreen:
                    Skin_ItemClick(sender, SelectedIndex);
                    break;
            }
        }
        #endregion

        #region Skin methods
        /// <summary>
        /// Picks a skin folder for the current form size when none is saved. Only folders holding
        /// both 0.png and 0-mask.png count. The first folder whose picture equals the form size in
        /// either orientation wins at once; otherwise the last one with the same height-to-width
        /// ratio is used. Example: a 480x640 form with only a 240x320 skin gives a ratio of 1.333
        /// for both, so that folder is chosen.
        /// </summary>
        private string GetSkinName()
        {
            Assembly ass = Assembly.GetExecutingAssembly();
            if (!Directory.Exists(Path.GetDirectoryName(ass.Location) + "/skins/")) return "";

            string picfile, maskfile;
            string candidate = "";
            string matched = "";
            double scr_ratio, img_ratio;
            string[] SkinDirs;
            SkinDirs = Directory.GetDirectories(Path.GetDirectoryName(ass.Location)
                + "/skins/");

            // Computed in double so that 640/480 gives 1.333 rather than the integer 1.
            scr_ratio = this.Height;
            scr_ratio /= this.Width;

            foreach (string f in SkinDirs)
            {
                picfile = f + "/0.png";
                maskfile = f + "/0-mask.png";

                if (File.Exists(picfile) && File.Exists(maskfile))
                {
                    Bitmap bitmap;
                    bitmap = new Bitmap(picfile);

                    if ((bitmap.Width == this.Width && bitmap.Height == this.Height) ||
                        (bitmap.Width == this.Height && bitmap.Height == this.Width))
                    {
                        matched = f + "/";
                        bitmap.Dispose();
                        break; //the first with exact match
                    }

                    img_ratio = bitmap.Height;
                    img_ratio /= bitmap.Width;
                    bitmap.Dispose();

                    // Exact double equality: 320/240 and 640/480 give the same quotient, but sizes
                    // whose ratios differ even slightly do not count.
                    if (img_ratio == scr_ratio)
                    {
                        candidate = f;
                    }
                }
            }

            if (matched.Length <= 0 && candidate.Length > 0)
                matched = candidate + "/";

            String skinname;
            // When nothing qualified, matched is empty and no directory exists for it, so the
            // returned name is empty.
            if (Directory.Exists(matched))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(matched);

                skinname = di.Name;
            }
            else
                skinname = "";

            return skinname;
        }

        /// <summary>
        /// Orders the two sides so orientation does not matter, maps a few known sizes to short
        /// names, and otherwise returns long side x short side. Example: (800, 480) and (480, 800)
        /// both give WVGA, (1024, 600) gives 1024x600, and a skin listed with -1 sizes gives -1x-1.
        /// </summary>
        private string GetDisplayName(int x, int y)
        {
            int SMALL;
            int BIG;
            if (x > y)
            {
                SMALL = y;
                BIG = x;
            }
            else
            {
                SMALL = x;
                BIG = y;
            }

            if (SMALL == 480 && BIG == 640) return "VGA";
            if (SMALL == 480 && BIG == 800) return "WVGA";
            if (SMALL == 240 && BIG == 320) return "QVGA";
            if (SMALL == 240 && BIG == 400) return "WQVGA";
            if (SMALL == 320 && BIG == 320) return "SQVGA";

            return BIG.ToString() + "x" + SMALL.ToString();
        }
        #endregion

        /// <summary>
        /// Restores the normal image, then runs the action for this button on the current screen.
        /// Combinations with no case, such as the right button on the options, skin or about
        /// screen, do nothing; those screens also disable that button.
        /// </summary>
        private void menuKey_MouseUp(object sender, MouseEventArgs e)
        {
            ((TouchPictureButton)sender).BackgroundImage = Properties.Resources.menuButton;
            ((TouchPictureButton)sender).Refresh();

            if (sender == btRight)
                switch (ScreenState)
                {
                    case tScreenState.DeleteScreen:
                        DeleteRight_Click();
                        break;
                    case tScreenState.DefaultScreen:
                        DefaultRight_Click();
                        break;
                    case tScreenState.SkinPrevievScreen:
                        SkinPreviewRight_Click();
                        break;
                }

            if (sender == btLeft)
                switch (ScreenState)
                {
                    case tScreenState.ProfileOptionsScreen:
                        OptionsLeft_Click();
                        break;
                    case tScreenState.DeleteScreen:
                        DeleteLeft_Click();
                        break;
                    case tScreenState.DefaultScreen:
                        DefaultLeft_Click();
                        break;
                    case tScreenState.SkinScreen:
                        SkinLeft_Click();
                        break;
                    case tScreenState.SkinPrevievScreen:
                        SkinPreviewLeft_Click();
                        break;
                    case tScreenState.AboutScreen:
                        AboutLeft_Click();
                        break;
                }
        }

        #region Resize
        /// <summary>
        /// Splits the bottom edge into two equal buttons, and re-lays out pbPreview when the
        /// preview or about screen is shown. Example: a 480x640 form with 80-high buttons puts both
        /// buttons at top 560 with widths of 240, the right one starting at x 240.
        /// </summary>
        private void Profiles_Resize(object sender, EventArgs e)
        {
            btLeft.Width = this.Width / 2;
            btRight.Left = btLeft.Width;
            btRight.Width = btLeft.Width;
            btLeft.Top = this.Height - btLeft.Height;
            btRight.Top = btLeft.Top;

            // PreviewSkin_Resize hides the mismatch labels, so after a resize they stay hidden
            // until a skin preview is opened again.
            if(ScreenState == tScreenState.SkinPrevievScreen)
                PreviewSkin_Resize();

            if (ScreenState == tScreenState.AboutScreen)
                About_Resize();
        }
        #endregion

        #region Danger Zone

        #region Profile Options Screen
        /// <summary>
        /// Every options row shows MoreIcon on the right and uses the current ItemHeight, so
        /// loadImages must run first.
        /// </summary>
        private void AddOption(string name, string hint, AlphaImage icon)
        {
            SettingsItem Item = new SettingsItem(ProfilesList, name, hint, icon, MoreIcon, Background, BackgroundSelected, ItemHeight);
            ProfilesList.Items.Add(Item);
        }
        /// <summary>
        /// Builds the main screen, which is also the target of every Back except the one from the
        /// preview. dir is the animation direction: callers pass Right when returning from a
        /// sub-screen and Fade at load.
        /// </summary>
        public void LoadProfileOptions(AnimationDirection dir)
        {
            ScreenState = tScreenState.ProfileOptionsScreen;

            Title.Text = "Settings";
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "";
            btRight.Enabled = false;
            LoadChb.Visible = false;

            loadImages();
            ProfilesList.PrepareAnimation();

            ProfilesList.Items.Clear();

            // The order of these calls fixes the indices that Options_ItemClick switches on.
            AddOption("Add computer", "Tap here to add new computer", AddCompIcon);
            AddOption("Delete computer", "Tap here to remove computer", RemoveCompIcon);
            AddOption("Select default", "Select what computer you want to connect by default", DefaultCompIcon);
            AddOption("Change skin", "Please select skin for your device", SkinsIcon);
            AddOption("About", "Read information about this program", AboutIcon);

            ProfilesList.UpdateList(dir, AnimationType.Fade, false);
        }
        /// <summary>
        /// Writes every profile to slots 0 to Count-1, along with the default index, the marked
        /// skin and the autoload flag. It then closes this form and hands control back to
        /// ParentForm.
        /// </summary>
        private void OptionsLeft_Click()
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");

            int i;
            for (i = 0; i < TabProfiles.Count; i++)
            {
                key.SetValue("Name" + i.ToString(), ((sProfile)TabProfiles[i]).Name);
                key.SetValue("IP" + i.ToString(), ((sProfile)TabProfiles[i]).Address);
                key.SetValue("Mac" + i.ToString(), ((sProfile)TabProfiles[i]).Mac);
                key.SetValue("Password" + i.ToString(), ((sProfile)TabProfiles[i]).Pass);
                key.SetValue("isIP" + i.ToString(), ((sProfile)TabProfiles[i]).isIP);

                // Default is written only when some profile is marked; with none marked, the
                // previously stored value is left as it was.
                if (((sProfile)TabProfiles[i]).iSdefault)
                    key.SetValue("Default", i.ToString());
            }

            // Removes the slot just past the last profile so the read loop in Profiles_Load stops
            // there. Example: if five profiles were saved and two deleted, three are written to
            // slots 0 to 2 and slot 3 is removed. The catch covers a slot that was never written.
            try
            {
                key.DeleteValue("Name" + i.ToString());
                key.DeleteValue("IP" + i.ToString());
                key.DeleteValue("Mac" + i.ToString());
                key.DeleteValue("Password" + i.ToString());
                key.DeleteValue("isIP" + i.ToString());
            }
            catch { }

            // Only the first marked skin is saved; if none is marked, Skin keeps its old value.
            for (i = 0; i < TabSkins.Count; i++)
            {
                if (((sSkin)TabSkins[i]).iSdefault)
                {
                    key.SetValue("Skin", ((sSkin)TabSkins[i]).Name);
                    break;
                }
            }

            if (LoadChb.Checked)
            {
                key.SetValue("AutoLoad", "1");
            }
            else
            {
                key.SetValue("AutoLoad", "0");
            }        
            key.Close();

            // The registry key is already closed here. ParentForm is brought forward and shown
            // before its profiles field is cleared and ProfilesLoad is called.
            Close();
            base.Dispose();
            ParentForm.BringToFront();
            ParentForm.Show();
            ParentForm.profiles = null;
            ParentForm.ProfilesLoad();
        }
        #endregion

        #region Delete profile Screen
        /// <summary>
        /// Builds one delete-screen row: the left icon depends on the connection type, and the
        /// right icon is checked when the profile is marked.
        /// </summary>
        private void DeleteItemAdd(string name, string address, bool isIP, bool deleteIt)
        {
            AlphaImage icon1;
            if (isIP) icon1 = IPIcon; else icon1 = BTIcon;

            AlphaImage icon2;
            if (deleteIt) icon2 = CheckboxIcon; else icon2 = CheckboxUnIcon;

            SettingsItem Item = new SettingsItem(ProfilesList, name,
                "Address:" + address, icon1, icon2, Background, BackgroundSelected, ItemHeight);
            ProfilesList.Items.Add(Item);
        }
        /// <summary>
        /// Rows follow TabProfiles order, so row i is profile i, which DeleteProfile_ItemClick
        /// relies on.
        /// </summary>
        private void LoadProfilesToDelete()
        {
            ScreenState = tScreenState.DeleteScreen;

            Title.Text = "Select computers to delete";
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "Delete selected";
            btRight.Enabled = true;
            LoadChb.Visible = false;

            loadImages();
            ProfilesList.PrepareAnimation();

            ProfilesList.Items.Clear();

            for (int i = 0; i < TabProfiles.Count; i++)
                DeleteItemAdd(((sProfile)TabProfiles[i]).Name, ((sProfile)TabProfiles[i]).Address,
                    ((sProfile)TabProfiles[i]).isIP == 1, false);

            ProfilesList.UpdateList(AnimationDirection.Left, AnimationType.Fade, true);
        }
        /// <summary>
        /// Toggles the mark on profile SelectedIndex and rebuilds all rows so the checkbox shows
        /// it. The changed value is written back by removing it and reinserting it at the same
        /// index, which keeps the order.
        /// </summary>
        private void DeleteProfile_ItemClick(object sender, int SelectedIndex)
        {
            if (SelectedIndex == -1)
                return;

            sProfile prof = (sProfile)TabProfiles[SelectedIndex];
            prof.deleteIt = !prof.deleteIt;
            TabProfiles.RemoveAt(SelectedIndex);
            TabProfiles.Insert(SelectedIndex, prof);

            loadImages();
            ProfilesList.Items.Clear();

            for (int i = 0; i < TabProfiles.Count; i++)
                DeleteItemAdd(((sProfile)TabProfiles[i]).Name, ((sProfile)TabProfiles[i]).Address,
                    ((sProfile)TabProfiles[i]).isIP == 1, ((sProfile)TabProfiles[i]).deleteIt);

            ProfilesList.UpdateList(true);
        }
        private void DeleteLeft_Click()
        {
            LoadProfileOptions(AnimationDirection.Right);
        }
        /// <summary>
        /// Removes every marked profile, then makes sure one of the remaining profiles is the
        /// default.
        /// </summary>
        private void DeleteRight_Click()
        {
            int i = 0;
            // i is not advanced after a removal, because the next profile shifts into slot i.
            while (i < TabProfiles.Count)
                if (((sProfile)TabProfiles[i]).deleteIt)
                    TabProfiles.Remove(TabProfiles[i]);
                else
                    i++;

            // If the default was among those removed, the first remaining profile becomes the
            // default. Example: A (default), B, C with A marked leaves B and C, and B is made
            // default. With every profile removed, no default is set.
            if (TabProfiles.Count > 0) {
                for (i = 0; i < TabProfiles.Count; i++)
                    if (((sProfile)TabProfiles[i]).iSdefault)
                        break;
                if (i >= TabProfiles.Count)
                {
                    sProfile prof = (sProfile)TabProfiles[0];
                    prof.iSdefault = true;
                    TabProfiles.RemoveAt(0);
                    TabProfiles.Insert(0, prof);
                }
            }

            LoadProfileOptions(AnimationDirection.Right);
        }
        #endregion

        #region Default profile Screen
        /// <summary>
        /// Only the default row gets the DefaultIcon; the other rows have no right icon.
        /// </summary>
        private void DefaultItemAdd(string name, string address, bool isIP, bool iSdefault)
        {
            AlphaImage icon1;
            if (isIP) icon1 = IPIcon; else icon1 = BTIcon;

            AlphaImage icon2;
            if (iSdefault) icon2 = DefaultIcon; else icon2 = null;

            SettingsItem Item = new SettingsItem(ProfilesList, name,
                "Address:" + address, icon1, icon2, Background, BackgroundSelected, ItemHeight);
            ProfilesList.Items.Add(Item);
        }
        /// <summary>
        /// Remembers the default at entry so that Back can restore it, -1 when no profile is
        /// default.
        /// </summary>
        private void LoadProfilesToSelectDefault()
        {
            ScreenState = tScreenState.DefaultScreen;

            Title.Text = "Select default computer";
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "Save";
            btRight.Enabled = true;
            // This is the only screen that shows the autoload checkbox; the other loaders hide it.
            LoadChb.Visible = true;

            loadImages();
            ProfilesList.PrepareAnimation();

            ProfilesList.Items.Clear();

            oldDefaultIdx = -1;
            for (int i = 0; i < TabProfiles.Count; i++)
            {
                if (((sProfile)TabProfiles[i]).iSdefault)
                    oldDefaultIdx = i;

                DefaultItemAdd(((sProfile)TabProfiles[i]).Name, ((sProfile)TabProfiles[i]).Address,
                    ((sProfile)TabProfiles[i]).isIP == 1, ((sProfile)TabProfiles[i]).iSdefault);
            }

            ProfilesList.UpdateList(AnimationDirection.Left, AnimationType.Fade, false);
        }
        /// <summary>
        /// Marks profile idx as the only default and appends a row for every profile, so the caller
        /// must clear the list first. An idx of -1, or any index outside the list, leaves no
        /// profile marked.
        /// </summary>
        private void SetDefaultProfile(int idx)
        {
            for (int i = 0; i < TabProfiles.Count; i++)
            {
                sProfile prof = (sProfile)TabProfiles[i];

                if (i == idx)
                    prof.iSdefault = true;
                else
                    prof.iSdefault = false;

                TabProfiles.RemoveAt(i);
                TabProfiles.Insert(i, prof);

                DefaultItemAdd(((sProfile)TabProfiles[i]).Name, ((sProfile)TabProfiles[i]).Address,
                    ((sProfile)TabProfiles[i]).isIP == 1, ((sProfile)TabProfiles[i]).iSdefault);
            }
        }
        /// <summary>
        /// Moves the star to the tapped row at once. The change lives only in TabProfiles until
        /// Save or Back.
        /// </summary>
        private void Default_ItemClick(object sender, int SelectedIndex)
        {
            if (SelectedIndex == -1)
                return;

            loadImages();

            ProfilesList.Items.Clear();

            SetDefaultProfile(SelectedIndex);

            ProfilesList.UpdateList(true);
        }
        /// <summary>
        /// Save only leaves this screen. The choice is already in TabProfiles and reaches the
        /// registry on Back from the options screen.
        /// </summary>
        private void DefaultRight_Click()
        {
            LoadProfileOptions(AnimationDirection.Right);
        }
        /// <summary>
        /// Undoes the taps by restoring the default remembered on entry. The rows that
        /// SetDefaultProfile adds are dropped when LoadProfileOptions clears the list.
        /// </summary>
        private void DefaultLeft_Click()
        {
            SetDefaultProfile(oldDefaultIdx);

            LoadProfileOptions(AnimationDirection.Right);
        }
        #endregion

        #region Skin Screen
        /// <summary>
        /// The hint prints Height before Width. Example: a 0.png of width 480 and height 800 gives
        /// Designed for WVGA devices (800x480).
        /// </summary>
        private void SkinItemAdd(sSkin skin)
        {
            string Title;
            string Hint;
            AlphaImage icon;

            if (skin.iSdefault)
                icon = DefaultIcon;
            else
                icon = MoreIcon;

            Title = skin.Name;
            Hint = String.Format("Designed for {0:0} devices ({1:0}x{2:0})",
                GetDisplayName(skin.Width, skin.Height),
                skin.Height,
                skin.Width
                );

            SettingsItem Item = new SettingsItem(ProfilesList, Title, Hint, null, icon, Background, BackgroundSelected, ItemHeight);
            ProfilesList.Items.Add(Item);
        }
        /// <summary>
        /// Rows follow TabSkins order, which Skin_ItemClick relies on.
        /// </summary>
        private void LoadSkins(AnimationDirection dir)
        {
            ScreenState = tScreenState.SkinScreen;

            Title.Text = "Select skin for your device";
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "";
            btRight.Enabled = false;
            LoadChb.Visible = false;

            loadImages();
            ProfilesList.PrepareAnimation();

            ProfilesList.Items.Clear();

            for (int i = 0; i < TabSkins.Count; i++)
                SkinItemAdd((sSkin)TabSkins[i]);

            ProfilesList.UpdateList(dir, AnimationType.Fade, false);
        }       
        /// <summary>
        /// Only remembers the choice and opens the preview; nothing is marked until Apply.
        /// </summary>
        private void Skin_ItemClick(object sender, int SelectedIndex)
        {
            if (SelectedIndex == -1 || SelectedIndex >= TabSkins.Count)
                return;

            tempSkinSelected = SelectedIndex;

            LoadPreviewSkins((sSkin)TabSkins[SelectedIndex]);
        }
        private void SkinLeft_Click()
        {
            LoadProfileOptions(AnimationDirection.Right);
        }
        #endregion

        #region Preview skin
        /// <summary>
        /// Shows 0.png scaled to the form's aspect ratio and compares the skin size with the form
        /// size. With the same named size, no labels show. With different names but an equal
        /// height-to-width ratio, a gray note says the skin should work. Otherwise a red warning
        /// shows. Example: a 240x320 skin on a 480x640 form gives QVGA against VGA, both with ratio
        /// 1.333, so the gray note appears.
        /// </summary>
        private void LoadPreviewSkins(sSkin skin)
        {
            ScreenState = tScreenState.SkinPrevievScreen;

            Title.Text = skin.Name;
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "Apply";
            btRight.Enabled = true;
            LoadChb.Visible = false;

            // Layout runs before the labels are decided, because it hides them.
            PreviewSkin_Resize();

            // A skin listed without 0.png has no picture to preview.
            pbPreview.Image = File.Exists(SkinPath + skin.Name + "/0.png") ? new Bitmap(SkinPath + skin.Name + "/0.png") : null;

            // The list is emptied so that only pbPreview shows.
            ProfilesList.PrepareAnimation();

            ProfilesList.Items.Clear();

            ProfilesList.UpdateList(AnimationDirection.Left);
            pbPreview.Visible = true;
            string deviceName, skinName;
            double scr_ratio;
            double img_ratio;
            scr_ratio = this.Height;
            scr_ratio /= this.Width;
            // For a skin without 0.png, both sizes are -1, so img_ratio is 1.
            img_ratio = skin.Height;
            img_ratio /= skin.Width;

            deviceName = GetDisplayName(this.Height, this.Width);
            skinName = GetDisplayName(skin.Height, skin.Width);

            if (skinName != deviceName)
            {
                if (img_ratio == scr_ratio)
                {
                    labSkinInfo.Text = "Designed for " + skinName + " display, but";
                    labThisDevice.Text = "should work on this (" + deviceName + ") device.";
                    labSkinInfo.Visible = true;
                    labThisDevice.Visible = true;
                    labSkinInfo.ForeColor = Color.DimGray;
                    labThisDevice.ForeColor = Color.DimGray;
                }
                else
                {
                    labSkinInfo.Text = "Designed for " + skinName + " display,";
                    labThisDevice.Text = "but device has a " + deviceName + ".";
                    labSkinInfo.Visible = true;
                    labThisDevice.Visible = true;
                    labSkinInfo.ForeColor = Color.Red;
                    labThisDevice.ForeColor = Color.Red;
                }
            }
            else
            {
                labSkinInfo.Visible = false;
                labThisDevice.Visible = false;
            }
        }
        /// <summary>
        /// Fills the height between the title and the buttons and sets the width to keep the form's
        /// own ratio, centred. Example: on a 480x640 form with an 80-high title and buttons, the
        /// height is 480, the width is 480*480/640 = 360 and the left edge is 60.
        /// </summary>
        private void PreviewSkin_Resize()
        {
            labSkinInfo.Visible = false;
            labThisDevice.Visible = false;
            pbPreview.Height = this.Height - Title.Height - btLeft.Height;
            pbPreview.Top = Title.Height;
            pbPreview.Width = (this.Width * pbPreview.Height) / this.Height;
            pbPreview.Left = (this.Width - pbPreview.Width) / 2;
        }
        /// <summary>
        /// Back returns to the skin list without changing any mark.
        /// </summary>
        private void SkinPreviewLeft_Click()
        {
            labSkinInfo.Visible = false;
            labThisDevice.Visible = false;
            pbPreview.Visible = false;

            LoadSkins(AnimationDirection.Right);
        }
        /// <summary>
        /// Marks only the previewed skin as default, writing each value back in place, then returns
        /// to the list, where that skin now shows the star. The registry is updated on Back from
        /// the options screen.
        /// </summary>
        private void SkinPreviewRight_Click()
        {
            for (int i = 0; i < TabSkins.Count; i++)
            {
                sSkin skin = (sSkin)TabSkins[i];

                if (i == tempSkinSelected)
                    skin.iSdefault = true;
                else
                    skin.iSdefault = false;

                TabSkins.RemoveAt(i);
                TabSkins.Insert(i, skin);
            }

            labSkinInfo.Visible = false;
            labThisDevice.Visible = false;
            pbPreview.Visible = false;
            LoadSkins(AnimationDirection.Right);
        }
        #endregion

        #region About Screen
        /// <summary>
        /// Reuses pbPreview for the about picture; it is reached only from the options screen,
        /// which has already hidden LoadChb.
        /// </summary>
        private void LoadAbout()
        {
            ScreenState = tScreenState.AboutScreen;

            Title.Text = "About";
            btLeft.Text = "Back";
            btLeft.Enabled = true;
            btRight.Text = "";
            btRight.Enabled = false;

            About_Resize();
            pbPreview.Image = Properties.Resources.bgAbout;

            ProfilesList.PrepareAnimation();
            ProfilesList.Items.Clear();
            ProfilesList.UpdateList(AnimationDirection.Left);

            pbPreview.Visible = true;
        }
        /// <summary>
        /// Uses the full form width, with a height that keeps the picture's ratio. In landscape the
        /// picture is shifted up by a third of the form width. Example: with an 80-high title, a
        /// 640-wide form puts the top at 80 - 213 = -133.
        /// </summary>
        private void About_Resize()
        {
            pbPreview.Height = (this.Width * Properties.Resources.bgAbout.Height) / Properties.Resources.bgAbout.Width;
            if (this.Width > this.Height)
                pbPreview.Top = Title.Height - this.Width / 3;
            else
                pbPreview.Top = Title.Height;
            pbPreview.Width = this.Width;
            pbPreview.Left = 0;
        }
        /// <summary>
        /// Hides the picture before the options list is shown again.
        /// </summary>
        private void AboutLeft_Click()
        {
            pbPreview.Visible = false;

            LoadProfileOptions(AnimationDirection.Right);
        }
        #endregion

        #endregion #Danger zone

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer components when disposing; the base class then releases the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Laid out for 480x640 at scale 192: the list spans 80 to 560 between the title and the
        /// buttons, and the Resize handler re-places the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Profiles));
            this.TouchTitleBar1 = new mirabyte.Mobile.TouchControls2.TouchTitleBar();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.LoadChb = new mirabyte.Mobile.TouchControls2.TouchCheckBox();
            this.labSkinInfo = new System.Windows.Forms.Label();
            this.labThisDevice = new System.Windows.Forms.Label();
            this.Title = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
            this.btLeft = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
            this.btRight = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
            this.ProfilesList = new mirabyte.Mobile.TouchControls2.TouchListBox();
            this.SuspendLayout();
            // 
            // TouchTitleBar1
            // 
            this.TouchTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TouchTitleBar1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.TouchTitleBar1.LeftButtonShow = false;
            this.TouchTitleBar1.LeftButtonTextSpacing = 0;
            this.TouchTitleBar1.Location = new System.Drawing.Point(0, 0);
            this.TouchTitleBar1.Name = "TouchTitleBar1";
            this.TouchTitleBar1.RightButtonShow = false;
            this.TouchTitleBar1.RightButtonTextSpacing = 0;
            this.TouchTitleBar1.Size = new System.Drawing.Size(480, 80);
            this.TouchTitleBar1.SpaceLeft = 0;
            this.TouchTitleBar1.SpaceRight = 0;
            this.TouchTitleBar1.TabIndex = 46;
            this.TouchTitleBar1.Text = "TouchTitleBar1";
            this.TouchTitleBar1.TitleText = "";
            this.TouchTitleBar1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // pbPreview
            // 
            this.pbPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.pbPreview.Location = new System.Drawing.Point(167, 318);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(164, 74);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbPreview.Visible = false;
            // 
            // LoadChb
            // 
            this.LoadChb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LoadChb.BackColor = System.Drawing.Color.Gainsboro;
            this.LoadChb.Checked = false;
            this.LoadChb.ForeColor = System.Drawing.Color.Black;
            this.LoadChb.ImageChecked = null;
            this.LoadChb.ImageUnchecked = null;
            this.LoadChb.Location = new System.Drawing.Point(19, 508);
            this.LoadChb.Name = "LoadChb";
            this.LoadChb.Size = new System.Drawing.Size(461, 50);
            this.LoadChb.SpaceLeft = 4;
            this.LoadChb.TabIndex = 50;
            this.LoadChb.Text = "Load default profile at startup";
            this.LoadChb.Visible = false;
            // 
            // labSkinInfo
            // 
            this.labSkinInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labSkinInfo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labSkinInfo.ForeColor = System.Drawing.Color.Red;
            this.labSkinInfo.Location = new System.Drawing.Point(0, 455);
            this.labSkinInfo.Name = "labSkinInfo";
            this.labSkinInfo.Size = new System.Drawing.Size(480, 28);
            this.labSkinInfo.Text = "This skin is not for this device";
            this.labSkinInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labSkinInfo.Visible = false;
            // 
            // labThisDevice
            // 
            this.labThisDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labThisDevice.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labThisDevice.ForeColor = System.Drawing.Color.Red;
            this.labThisDevice.Location = new System.Drawing.Point(0, 483);
            this.labThisDevice.Name = "labThisDevice";
            this.labThisDevice.Size = new System.Drawing.Size(480, 28);
            this.labThisDevice.Text = "second dlabel";
            this.labThisDevice.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labThisDevice.Visible = false;
            // 
            // Title
            // 
            this.Title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Title.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Title.BackgroundImage")));
            this.Title.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
            this.Title.ForeColor = System.Drawing.Color.Silver;
            this.Title.Location = new System.Drawing.Point(0, 0);
            this.Title.Name = "Title";
            this.Title.ShowBackgroundImage = true;
            this.Title.ShowIcon = false;
            this.Title.Size = new System.Drawing.Size(480, 80);
            this.Title.SpaceBottom = 4;
            this.Title.SpaceIcon = 2;
            this.Title.SpaceLeft = 4;
            this.Title.SpaceRight = 4;
            this.Title.SpaceTop = 4;
            this.Title.TabIndex = 51;
            this.Title.Text = "Title";
            this.Title.TextAlignmentH = System.Drawing.StringAlignment.Center;
            this.Title.TextAlignmentV = System.Drawing.StringAlignment.Center;
            this.Title.TransparentBackgroundImage = false;
            // 
            // btLeft
            // 
            this.btLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btLeft.BackgroundImage")));
            this.btLeft.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.btLeft.ForeColor = System.Drawing.Color.Silver;
            this.btLeft.Location = new System.Drawing.Point(0, 560);
            this.btLeft.Name = "btLeft";
            this.btLeft.ShowBackgroundImage = true;
            this.btLeft.ShowIcon = false;
            this.btLeft.Size = new System.Drawing.Size(240, 80);
            this.btLeft.SpaceBottom = 4;
            this.btLeft.SpaceIcon = 2;
            this.btLeft.SpaceLeft = 4;
            this.btLeft.SpaceRight = 4;
            this.btLeft.SpaceTop = 4;
            this.btLeft.TabIndex = 52;
            this.btLeft.Text = "Left";
            this.btLeft.TextAlignmentH = System.Drawing.StringAlignment.Center;
            this.btLeft.TextAlignmentV = System.Drawing.StringAlignment.Center;
            this.btLeft.TransparentBackgroundImage = false;
            this.btLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
            this.btLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
            // 
            // btRight
            // 
            this.btRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btRight.BackgroundImage")));
            this.btRight.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.btRight.ForeColor = System.Drawing.Color.Silver;
            this.btRight.Location = new System.Drawing.Point(240, 560);
            this.btRight.Name = "btRight";
            this.btRight.ShowBackgroundImage = true;
            this.btRight.ShowIcon = true;
            this.btRight.Size = new System.Drawing.Size(240, 80);
            this.btRight.SpaceBottom = 4;
            this.btRight.SpaceIcon = 2;
            this.btRight.SpaceLeft = 4;
            this.btRight.SpaceRight = 4;
            this.btRight.SpaceTop = 4;
            this.btRight.TabIndex = 53;
            this.btRight.Text = "Right";
            this.btRight.TextAlignmentH = System.Drawing.StringAlignment.Center;
            this.btRight.TextAlignmentV = System.Drawing.StringAlignment.Center;
            this.btRight.TransparentBackgroundImage = false;
            this.btRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
            this.btRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
            // 
            // ProfilesList
            // 
            this.ProfilesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProfilesList.BackColor = System.Drawing.Color.Gainsboro;
            this.ProfilesList.CacheDistance = 1000;
            this.ProfilesList.Location = new System.Drawing.Point(0, 80);
            this.ProfilesList.Name = "ProfilesList";
            this.ProfilesList.ScrollBarColor = System.Drawing.Color.Gray;
            this.ProfilesList.SelectedIndex = -1;
            this.ProfilesList.SelectionTimerInterval = 200;
            this.ProfilesList.Size = new System.Drawing.Size(480, 480);
            this.ProfilesList.TabIndex = 54;
            this.ProfilesList.UseCache = true;
            this.ProfilesList.ItemClick += new mirabyte.Mobile.TouchControls2.TouchListBox.OnItemClick(this.ProfilesList_ItemClick);
            // 
            // Profiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(480, 640);
            this.Controls.Add(this.btRight);
            this.Controls.Add(this.btLeft);
            this.Controls.Add(this.Title);
            this.Controls.Add(this.labThisDevice);
            this.Controls.Add(this.labSkinInfo);
            this.Controls.Add(this.pbPreview);
            this.Controls.Add(this.LoadChb);
            this.Controls.Add(this.TouchTitleBar1);
            this.Controls.Add(this.ProfilesList);
            this.Location = new System.Drawing.Point(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Profiles";
            this.Text = "Settings";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Profiles_Load);
            this.Resize += new System.EventHandler(this.Profiles_Resize);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
