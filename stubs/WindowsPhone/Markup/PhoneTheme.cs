// Stand-in for the Windows Phone theme resources (dark theme, blue accent): the Phone* keys as plain values.
using System;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal static class PhoneTheme
    {
        static ResourceDictionary resources;

        internal static ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                {
                    resources = new ResourceDictionary();
                    XamlLoader.Load(XElement.Parse(Xaml, LoadOptions.SetLineInfo), resources, "phone theme");
                }
                return resources;
            }
        }

        /// <summary>
        /// Only the keys below exist here. A StaticResource for any other theme key that a Windows
        /// Phone device provides, such as PhoneFontSizeMedium or PhoneChromeBrush, falls through
        /// every lookup and ends in a XamlParseException.
        /// </summary>
        const string Xaml = @"<ResourceDictionary xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:s='clr-namespace:System;assembly=mscorlib'>
  <FontFamily x:Key='PhoneFontFamilyNormal'>Segoe WP</FontFamily>
  <FontFamily x:Key='PhoneFontFamilySemiLight'>Segoe WP SemiLight</FontFamily>
  <s:Double x:Key='PhoneFontSizeSmall'>18.667</s:Double>
  <s:Double x:Key='PhoneFontSizeNormal'>20</s:Double>
  <s:Double x:Key='PhoneFontSizeLarge'>32</s:Double>
  <s:Double x:Key='PhoneFontSizeExtraLarge'>42.667</s:Double>
  <s:Double x:Key='PhoneFontSizeExtraExtraLarge'>72</s:Double>
  <SolidColorBrush x:Key='PhoneForegroundBrush' Color='#FFFFFFFF'/>
  <SolidColorBrush x:Key='PhoneBackgroundBrush' Color='#FF000000'/>
  <SolidColorBrush x:Key='PhoneAccentBrush' Color='#FF1BA1E2'/>
  <SolidColorBrush x:Key='PhoneSubtleBrush' Color='#99FFFFFF'/>
  <Thickness x:Key='PhoneHorizontalMargin'>12,0</Thickness>
  <Style x:Key='PhoneTextBlockBase' TargetType='TextBlock'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilyNormal}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeNormal}'/>
    <Setter Property='Foreground' Value='{StaticResource PhoneForegroundBrush}'/>
    <Setter Property='Margin' Value='{StaticResource PhoneHorizontalMargin}'/>
  </Style>
  <Style x:Key='PhoneTextNormalStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'/>
  <Style x:Key='PhoneTextTitle1Style' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilySemiLight}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeExtraExtraLarge}'/>
  </Style>
  <Style x:Key='PhoneTextTitle2Style' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilySemiLight}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeLarge}'/>
  </Style>
  <Style x:Key='PhoneTextLargeStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilySemiLight}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeLarge}'/>
  </Style>
  <Style x:Key='PhoneTextSubtleStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='Foreground' Value='{StaticResource PhoneSubtleBrush}'/>
  </Style>
</ResourceDictionary>";
    }
}
