/*
 * Builds, in code, the list item template for BlockWetPage. Each item becomes a ViewCell holding a
 * bordered frame with a two-column grid: labels bound to properties of the item, and a button
 * wired to OnWeightCheck that carries the item itself as its CommandParameter. Translate resolves
 * localized strings through TranslateExtension, which are used both as fixed header text and as
 * binding StringFormat patterns. The "Primary", "FLabel" and "plainButton" resources are read from
 * Application.Current.Resources each time a cell is built, so they must be defined before the list
 * renders.
 */
using ZenleRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    public partial class BlockWetPage : ContentPage
    {
        #region "Templates"
        /// <summary>
        /// A new TranslateExtension is created for each call with the key as its Text, and
        /// ProvideValue is called with null as its service provider. The result is cast to string,
        /// so every caller in the template gets plain text, whether as a label's Text or as a
        /// binding's format pattern.
        /// </summary>
        private static string Translate(string key) =>
            (string)new TranslateExtension { Text = key }.ProvideValue(null);

        /// <summary>
        /// The lambda passed to DataTemplate is the factory that runs each time a cell is created,
        /// so every cell gets its own controls and its own Clicked subscription. Nothing built
        /// inside it is shared between items.
        /// </summary>
        private DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            // A list template must produce a Cell, so the visual tree is hung off this ViewCell's
            // View at the end.
            var root = new ViewCell();
            // The border color is cast straight from the "Primary" resource, so that key must hold
            // a Color. CornerRadius 15 and the shadow give each item its card look.
            var rootFrame = new Frame
            {
                BorderColor = (Color)Application.Current.Resources["Primary"],
                HasShadow = true,
                BackgroundColor = Color.Transparent,
                CornerRadius = 15
            };
            // Sets the attached width constraint that a RelativeLayout parent would read to make
            // the frame as wide as that parent.
            RelativeLayout.SetWidthConstraint(rootFrame, Constraint.RelativeToParent(parent => parent.Width));
            // Padding 1 keeps the grid one unit inside the frame's border.
            var rootStack = new StackLayout
            {
                Padding = 1
            };
            // There are thirteen auto-height rows (0–12) and two star columns of 0.5 each, so each
            // column gets half the width. Rows 4 and 12 hold single controls spanning both
            // columns. Every other row holds one label per column.
            var mainGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 2,
                ColumnSpacing = 2,
                RowDefinitions =
                {
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                    new RowDefinition{Height=GridLength.Auto},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(0.5,GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(0.5,GridUnitType.Star)}
                }
            };
            // A fixed, translated caption with no binding, placed left of the bound Block value in
            // row 0.
            var lblnondhNumber = new Label
            {
                StyleId = "lblnondhNumber",
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("Blockno"),
                Style = (Style)Application.Current.Resources["FLabel"],
                FontSize = 20
            };
            // Grid.Children.Add(view, left, top) takes the column first and the row second, so
            // this is column 0, row 0.
            mainGrid.Children.Add(lblnondhNumber, 0, 0);

            var lblBlock = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"],
                FontSize = 20
            };
            // The path is resolved against the cell's BindingContext, the list item. With no
            // StringFormat, the value's own ToString text is shown.
            lblBlock.SetBinding(Label.TextProperty, new Binding { Path = "Block" });
            mainGrid.Children.Add(lblBlock, 1, 0);

            var lblBlockNumber = new Label
            {
                StyleId = "lblBlockNumber",
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"],
                FontSize = 20
            };
            // The translated text becomes a String.Format pattern with the bound value as {0}. For
            // example, with the pattern "X {0}" and Block1 = 12, the label reads "X 12". If the
            // pattern has no {0}, the value does not appear.
            lblBlockNumber.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Block1",
                StringFormat = Translate("Bloc")
            });
            // Column 0, row 1. The Canejat label added later fills column 1 of this row, because
            // placement depends only on the coordinates, not on the order of Add calls.
            mainGrid.Children.Add(lblBlockNumber, 0, 1);

            // No FontSize is set here, so this and the other smaller labels take their size from
            // the "FLabel" style. The row-0, row-1 and row-4 labels and the total set 20.
            var lblArea = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblArea.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Area",
                StringFormat = Translate("Area")
            });
            // Area and Ropantype share row 2.
            mainGrid.Children.Add(lblArea, 0, 2);

            var lblRopantype = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblRopantype.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Ropantype",
                StringFormat = Translate("Ropantype")
            });
            mainGrid.Children.Add(lblRopantype, 1, 2);

            var lblCanejat = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblCanejat.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Canejat",
                StringFormat = Translate("Canejat")
            });
            // Placed at column 1, row 1, beside the block number, even though it is added after
            // the row-2 labels.
            mainGrid.Children.Add(lblCanejat, 1, 1);

            var lblRDateHdr = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("RDate"),
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            // Rows 3, 5 and 6 pair a fixed translated caption in column 0 with a raw bound date in
            // column 1.
            mainGrid.Children.Add(lblRDateHdr, 0, 3);

            var lblRDate = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblRDate.SetBinding(Label.TextProperty, new Binding { Path = "Rdate" });
            mainGrid.Children.Add(lblRDate, 1, 3);

            var lblPVill = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"],
                FontSize = 20
            };
            // HorizontalOptions Start sizes this label to its text instead of stretching it across
            // the span.
            lblPVill.SetBinding(Label.TextProperty, new Binding
            {
                Path = "PName",
                StringFormat = Translate("PVill")
            });
            // The four-coordinate overload is (left, right, top, bottom) with exclusive ends, so
            // this spans columns 0–1 on row 4 alone.
            mainGrid.Children.Add(lblPVill, 0, 2, 4, 5);

            var lblPanidateHdr = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("Panidate"),
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            mainGrid.Children.Add(lblPanidateHdr, 0, 5);

            var lblPanidate = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblPanidate.SetBinding(Label.TextProperty, new Binding { Path = "Panidate" });
            mainGrid.Children.Add(lblPanidate, 1, 5);

            var lblKapnidateHdr = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("Kapnidate"),
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            mainGrid.Children.Add(lblKapnidateHdr, 0, 6);

            var lblKapnidate = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblKapnidate.SetBinding(Label.TextProperty, new Binding { Path = "Kapnidate" });
            mainGrid.Children.Add(lblKapnidate, 1, 6);

            var lblSari = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            // Rows 7 to 10 each pair two formatted values, one per column, with no separate
            // captions.
            lblSari.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Sari",
                StringFormat = Translate("Sari")
            });
            mainGrid.Children.Add(lblSari, 0, 7);

            var lblBareli = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblBareli.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Bareli",
                StringFormat = Translate("Bareli")
            });
            mainGrid.Children.Add(lblBareli, 1, 7);

            var lblProg = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblProg.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Prog",
                StringFormat = Translate("Prog")
            });
            mainGrid.Children.Add(lblProg, 0, 8);

            var lblChalu = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblChalu.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Chalu",
                StringFormat = Translate("Chalu")
            });
            mainGrid.Children.Add(lblChalu, 1, 8);

            var lblRog = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblRog.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Rog",
                StringFormat = Translate("Rog")
            });
            mainGrid.Children.Add(lblRog, 0, 9);

            var lblVaheli = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblVaheli.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Vaheli",
                StringFormat = Translate("Vaheli")
            });
            mainGrid.Children.Add(lblVaheli, 1, 9);

            var lblCrusing = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblCrusing.SetBinding(Label.TextProperty, new Binding { Path = "Crusing", StringFormat = Translate("Crusing") });
            mainGrid.Children.Add(lblCrusing, 0, 10);

            var lblBiyaran = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            lblBiyaran.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Biyaran",
                StringFormat = Translate("Biyaran")
            });
            mainGrid.Children.Add(lblBiyaran, 1, 10);

            var lblVahan = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Application.Current.Resources["FLabel"]
            };
            // The bound property is Nos, while the format pattern comes from the "Vahan" key.
            lblVahan.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Nos",
                StringFormat = Translate("Vahan")
            });
            mainGrid.Children.Add(lblVahan, 0, 11);

            var lblTotal = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["FLabel"],
                FontSize = 20
            };
            // Weight is shown through the translated "Total" pattern, beside the Nos value in row
            // 11.
            lblTotal.SetBinding(Label.TextProperty, new Binding
            {
                Path = "Weight",
                StringFormat = Translate("Total")
            });
            mainGrid.Children.Add(lblTotal, 1, 11);

            // StyleId names the button, and WidthRequest fixes it at 150 units inside its
            // two-column span.
            var WeightCheck = new Button
            {
                StyleId = "WeightCheck",
                Text = Translate("CheckWeg"),
                BorderWidth = 1,
                Style = (Style)Application.Current.Resources["plainButton"],
                WidthRequest = 150
            };
            // The handler is attached once per created cell, so each item's button raises
            // OnWeightCheck with that button as the sender.
            WeightCheck.Clicked += OnWeightCheck;
            // Path "." binds CommandParameter to the BindingContext itself, so the whole item is
            // reachable from the clicked button.
            WeightCheck.SetBinding(Button.CommandParameterProperty, new Binding
            {
                Path = "."
            });
            // Columns 0–1 on row 12, the last defined row.
            mainGrid.Children.Add(WeightCheck, 0, 2, 12, 13);

            // The nesting is grid inside stack inside frame inside cell. The stack supplies the
            // one-unit padding around the grid.
            rootStack.Children.Add(mainGrid);

            rootFrame.Content = rootStack;

            root.View = rootFrame;
            // The fully assembled cell is returned to the DataTemplate, which uses it for one list
            // item.
            return root;
        });
        #endregion
    }
}
