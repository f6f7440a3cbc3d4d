using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace commerce
{
    namespace Pages
    {
        namespace Pedidos
        {
            namespace Kits
            {
                [XamlFilePath("Pages/Pedidos/Kits/Pedido_KitDetalhesPage.xaml")]
                public class Pedido_KitDetalhesPage : global::commerce.Controls.BasePage
                {
                    public Pedido_KitDetalhesPage()
                    {
                        InitializeComponent();
                    }

                    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
                    private void InitializeComponent()
                    {
                        if (ResourceLoader.CanProvideContentFor(new ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(Pedido_KitDetalhesPage).GetTypeInfo().Assembly.GetName(), ResourcePath = global::aka.bje.XO(), Instance = this }))
                        {
                            __InitComponentRuntime();
                            return;
                        }
                        if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(this.GetType()) != null)
                        {
                            __InitComponentRuntime();
                            return;
                        }
                        var bindingContext = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __translateExtension1 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __bindingExtension1 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::Xamarin.Forms.Label __label1 = new global::Xamarin.Forms.Label();
                        global::Xamarin.Forms.StackLayout __stackLayout1 = new global::Xamarin.Forms.StackLayout();
                        global::Xamarin.Forms.ViewCell __viewCell1 = new global::Xamarin.Forms.ViewCell();
                        var __bindingExtension3 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension4 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::Xamarin.Forms.Label __label2 = new global::Xamarin.Forms.Label();
                        global::Xamarin.Forms.StackLayout __stackLayout2 = new global::Xamarin.Forms.StackLayout();
                        global::commerce.Controls.ViewCell __viewCell2 = new global::commerce.Controls.ViewCell();
                        global::Xamarin.Forms.TableSection __tableSection1 = new global::Xamarin.Forms.TableSection();
                        var __translateExtension2 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __translateExtension3 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __bindingExtension5 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension6 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::commerce.Controls.TextDetailViewCell __textDetailViewCell1 = new global::commerce.Controls.TextDetailViewCell();
                        var __translateExtension4 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __bindingExtension7 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension8 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::commerce.Controls.TextDetailViewCell __textDetailViewCell2 = new global::commerce.Controls.TextDetailViewCell();
                        var __translateExtension5 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __bindingExtension9 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension10 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::commerce.Controls.TextDetailViewCell __textDetailViewCell3 = new global::commerce.Controls.TextDetailViewCell();
                        var __translateExtension6 = new global::commerce.Controls.Xaml.TranslateExtension();
                        var __bindingExtension11 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        var __bindingExtension12 = new global::Xamarin.Forms.Xaml.BindingExtension();
                        global::commerce.Controls.TextDetailViewCell __textDetailViewCell4 = new global::commerce.Controls.TextDetailViewCell();
                        global::Xamarin.Forms.TableSection __tableSection2 = new global::Xamarin.Forms.TableSection();
                        global::Xamarin.Forms.TableRoot __tableRoot1 = new global::Xamarin.Forms.TableRoot();
                        global::commerce.Controls.TableView __tableView1 = new global::commerce.Controls.TableView();
                        Pedido_KitDetalhesPage __ = this;
                        global::Xamarin.Forms.Internals.NameScope __nameScope1 = new global::Xamarin.Forms.Internals.NameScope();
                        global::Xamarin.Forms.Internals.NameScope.SetNameScope(__, __nameScope1);
                        bindingContext.Path = global::aka.bje.cW();
                        var __binding1 = ((IMarkupExtension<BindingBase>)bindingContext).ProvideValue (null);
                        __.SetBinding (global::commerce.Pages.Pedidos.Kits.Pedido_KitDetalhesPage.TitleProperty, __binding1);
                        __tableView1.SetValue (global::commerce.Controls.TableView.HasUnevenRowsProperty, true);
                        __translateExtension1.Text = global::aka.bje.t();
                        var __service1 = new XamlServiceProvider ();
                        var __service2 = __service1;
                        Type __type1 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider1 = new SimpleValueTargetProvider (new object [] {__tableSection1, __tableRoot1, __tableView1, __}, TableSectionBase.TitleProperty, __nameScope1);
                        object __value1 = __simpleValueTargetProvider1;
                        __service2.Add (__type1, __simpleValueTargetProvider1);
                        __service1.Add (typeof (IReferenceProvider), __value1);
                        var __service3 = __service1;
                        Type __type2 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver1 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver1.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver1.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver1.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver1.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service3.Add (__type2, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver1, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service1.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (14, 31)));
                        var __value2 = ((IMarkupExtension)__translateExtension1).ProvideValue(__service1);
                        __tableSection1.Title = (string)__value2;
                        __stackLayout1.SetValue (global::Xamarin.Forms.StackLayout.PaddingProperty, new Thickness (10.0));
                        __bindingExtension1.Path = global::aka.bje.cW();
                        var __binding2 = ((IMarkupExtension<BindingBase>)__bindingExtension1).ProvideValue (null);
                        __label1.SetBinding (global::Xamarin.Forms.Label.TextProperty, __binding2);
                        __label1.SetValue (global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString (global::aka.bje.Hy()));
                        var __service4 = new XamlServiceProvider ();
                        var __service5 = __service4;
                        Type __type3 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider2 = new SimpleValueTargetProvider (new object [] {__label1, __stackLayout1, __viewCell1, __tableSection1, __tableRoot1, __tableView1, __}, global::Xamarin.Forms.Label.FontSizeProperty, __nameScope1);
                        object __value3 = __simpleValueTargetProvider2;
                        __service5.Add (__type3, __simpleValueTargetProvider2);
                        __service4.Add (typeof (IReferenceProvider), __value3);
                        var __service6 = __service4;
                        Type __type4 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver2 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver2.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver2.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver2.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver2.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service6.Add (__type4, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver2, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service4.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (18, 85)));
                        __label1.SetValue (global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString (global::aka.bje.oK(), __service4));
                        __label1.SetValue (global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.WordWrap);
                        __label1.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                        __stackLayout1.Children.Add (__label1);
                        __viewCell1.View = __stackLayout1;
                        __tableSection1.Add (__viewCell1);
                        __bindingExtension2.Path = global::aka.bje.Xo();
                        var __binding3 = ((IMarkupExtension<BindingBase>)__bindingExtension2).ProvideValue (null);
                        __viewCell2.SetBinding (global::commerce.Controls.ViewCell.IsVisibleProperty, __binding3);
                        __stackLayout2.SetValue (global::Xamarin.Forms.StackLayout.PaddingProperty, new Thickness (10.0));
                        __bindingExtension3.Path = global::aka.bje.XP();
                        var __binding4 = ((IMarkupExtension<BindingBase>)__bindingExtension3).ProvideValue (null);
                        __label2.SetBinding (global::Xamarin.Forms.Label.TextProperty, __binding4);
                        __label2.SetValue (global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.WordWrap);
                        __label2.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                        __stackLayout2.Children.Add (__label2);
                        __viewCell2.View = __stackLayout2;
                        __tableSection1.Add (__viewCell2);
                        __tableRoot1.Add (__tableSection1);
                        __translateExtension2.Text = global::aka.bje.Xp();
                        var __service7 = new XamlServiceProvider ();
                        var __service8 = __service7;
                        Type __type5 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider3 = new SimpleValueTargetProvider (new object [] {__tableSection2, __tableRoot1, __tableView1, __}, TableSectionBase.TitleProperty, __nameScope1);
                        object __value4 = __simpleValueTargetProvider3;
                        __service8.Add (__type5, __simpleValueTargetProvider3);
                        __service7.Add (typeof (IReferenceProvider), __value4);
                        var __service9 = __service7;
                        Type __type6 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver3 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver3.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver3.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver3.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver3.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service9.Add (__type6, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver3, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service7.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (31, 31)));
                        var __value5 = ((IMarkupExtension)__translateExtension2).ProvideValue(__service7);
                        __tableSection2.Title = (string)__value5;
                        __translateExtension3.Text = global::aka.bje.Bl();
                        var __service10 = new XamlServiceProvider ();
                        var __service11 = __service10;
                        Type __type7 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider4 = new SimpleValueTargetProvider (new object [] {__textDetailViewCell1, __tableSection2, __tableRoot1, __tableView1, __}, TextCell.TextProperty, __nameScope1);
                        object __value6 = __simpleValueTargetProvider4;
                        __service11.Add (__type7, __simpleValueTargetProvider4);
                        __service10.Add (typeof (IReferenceProvider), __value6);
                        var __service12 = __service10;
                        Type __type8 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver4 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver4.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver4.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver4.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver4.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service12.Add (__type8, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver4, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service10.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (32, 50)));
                        var __value7 = ((IMarkupExtension)__translateExtension3).ProvideValue(__service10);
                        __textDetailViewCell1.Text = (string)__value7;
                        __bindingExtension5.Path = global::aka.bje.uz();
                        var __binding5 = ((IMarkupExtension<BindingBase>)__bindingExtension5).ProvideValue (null);
                        __textDetailViewCell1.SetBinding (global::Xamarin.Forms.TextCell.DetailProperty, __binding5);
                        __bindingExtension6.Path = global::aka.bje.IH();
                        var __binding6 = ((IMarkupExtension<BindingBase>)__bindingExtension6).ProvideValue (null);
                        __textDetailViewCell1.SetBinding (global::commerce.Controls.TextDetailViewCell.IsVisibleProperty, __binding6);
                        __tableSection2.Add (__textDetailViewCell1);
                        __translateExtension4.Text = global::aka.bje.XQ();
                        var __service13 = new XamlServiceProvider ();
                        var __service14 = __service13;
                        Type __type9 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider5 = new SimpleValueTargetProvider (new object [] {__textDetailViewCell2, __tableSection2, __tableRoot1, __tableView1, __}, TextCell.TextProperty, __nameScope1);
                        object __value8 = __simpleValueTargetProvider5;
                        __service14.Add (__type9, __simpleValueTargetProvider5);
                        __service13.Add (typeof (IReferenceProvider), __value8);
                        var __service15 = __service13;
                        Type __type10 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver5 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver5.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver5.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver5.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver5.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service15.Add (__type10, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver5, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service13.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (33, 50)));
                        var __value9 = ((IMarkupExtension)__translateExtension4).ProvideValue(__service13);
                        __textDetailViewCell2.Text = (string)__value9;
                        __bindingExtension7.Path = global::aka.bje.Xq();
                        var __binding7 = ((IMarkupExtension<BindingBase>)__bindingExtension7).ProvideValue (null);
                        __textDetailViewCell2.SetBinding (global::Xamarin.Forms.TextCell.DetailProperty, __binding7);
                        __bindingExtension8.Path = global::aka.bje.XR();
                        var __binding8 = ((IMarkupExtension<BindingBase>)__bindingExtension8).ProvideValue (null);
                        __textDetailViewCell2.SetBinding (global::commerce.Controls.TextDetailViewCell.IsVisibleProperty, __binding8);
                        __tableSection2.Add (__textDetailViewCell2);
                        __translateExtension5.Text = global::aka.bje.uT();
                        var __service16 = new XamlServiceProvider ();
                        var __service17 = __service16;
                        Type __type11 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider6 = new SimpleValueTargetProvider (new object [] {__textDetailViewCell3, __tableSection2, __tableRoot1, __tableView1, __}, TextCell.TextProperty, __nameScope1);
                        object __value10 = __simpleValueTargetProvider6;
                        __service17.Add (__type11, __simpleValueTargetProvider6);
                        __service16.Add (typeof (IReferenceProvider), __value10);
                        var __service18 = __service16;
                        Type __type12 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver6 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver6.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver6.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver6.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver6.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service18.Add (__type12, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver6, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service16.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (34, 50)));
                        var __value11 = ((IMarkupExtension)__translateExtension5).ProvideValue(__service16);
                        __textDetailViewCell3.Text = (string)__value11;
                        __bindingExtension9.Path = global::aka.bje.Xr();
                        var __binding9 = ((IMarkupExtension<BindingBase>)__bindingExtension9).ProvideValue (null);
                        __textDetailViewCell3.SetBinding (global::Xamarin.Forms.TextCell.DetailProperty, __binding9);
                        __bindingExtension10.Path = global::aka.bje.XS();
                        var __binding10 = ((IMarkupExtension<BindingBase>)__bindingExtension10).ProvideValue (null);
                        __textDetailViewCell3.SetBinding (global::commerce.Controls.TextDetailViewCell.IsVisibleProperty, __binding10);
                        __tableSection2.Add (__textDetailViewCell3);
                        __translateExtension6.Text = global::aka.bje.Xs();
                        var __service19 = new XamlServiceProvider ();
                        var __service20 = __service19;
                        Type __type13 = typeof (IProvideValueTarget);
                        SimpleValueTargetProvider __simpleValueTargetProvider7 = new SimpleValueTargetProvider (new object [] {__textDetailViewCell4, __tableSection2, __tableRoot1, __tableView1, __}, TextCell.TextProperty, __nameScope1);
                        object __value12 = __simpleValueTargetProvider7;
                        __service20.Add (__type13, __simpleValueTargetProvider7);
                        __service19.Add (typeof (IReferenceProvider), __value12);
                        var __service21 = __service19;
                        Type __type14 = typeof (IXamlTypeResolver);
                        global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver7 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
                        __xmlNamespaceResolver7.Add (global::aka.bje.G(), global::aka.bje.J());
                        __xmlNamespaceResolver7.Add (global::aka.bje.j(), global::aka.bje.K());
                        __xmlNamespaceResolver7.Add (global::aka.bje.P(), global::aka.bje.p());
                        __xmlNamespaceResolver7.Add (global::aka.bje.O(), global::aka.bje.o());
                        __service21.Add (__type14, new Xamarin.Forms.Xaml.Internals.XamlTypeResolver (__xmlNamespaceResolver7, typeof (Pedido_KitDetalhesPage).GetTypeInfo ().Assembly));
                        __service19.Add (typeof (IXmlLineInfoProvider), new XmlLineInfoProvider (new XmlLineInfo (35, 50)));
                        var __value13 = ((IMarkupExtension)__translateExtension6).ProvideValue(__service19);
                        __textDetailViewCell4.Text = (string)__value13;
                        __bindingExtension11.Path = global::aka.bje.XT();
                        var __binding11 = ((IMarkupExtension<BindingBase>)__bindingExtension11).ProvideValue (null);
                        __textDetailViewCell4.SetBinding (global::Xamarin.Forms.TextCell.DetailProperty, __binding11);
                        __bindingExtension12.Path = global::aka.bje.Xt();
                        var __binding12 = ((IMarkupExtension<BindingBase>)__bindingExtension12).ProvideValue (null);
                        __textDetailViewCell4.SetBinding (global::commerce.Controls.TextDetailViewCell.IsVisibleProperty, __binding12);
                        __tableSection2.Add (__textDetailViewCell4);
                        __tableRoot1.Add (__tableSection2);
                        __tableView1.Root = __tableRoot1;
                        __.SetValue (global::Xamarin.Forms.ContentPage.ContentProperty, __tableView1);
                    }

                    private void __InitComponentRuntime()
                    {
                        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(Pedido_KitDetalhesPage));
                    }
                }
            }
        }
    }
}
